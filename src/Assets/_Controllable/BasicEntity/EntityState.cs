/*
 * Byte-backed entity states, from idle and running to destroyed.
 */
namespace Assets._Controllable.BasicEntity
{
	public enum EntityState : byte
	{
		Idle,
		Run,
		Attack,
		Cast,
		Dead,
		Stay,
		Teleport,
		Active,
		Inactive,
		Attacking,
		Destroyed
	}
}
