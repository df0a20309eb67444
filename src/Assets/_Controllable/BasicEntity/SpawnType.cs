/*
 * The type of ISpawnControllable.TypeOfSpawn: simple, attacking or moving.
 */
namespace Assets._Controllable.BasicEntity
{
	public enum SpawnType
	{
		Simple,
		Attacking,
		Moving
	}
}
