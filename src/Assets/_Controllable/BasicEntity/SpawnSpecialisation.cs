/*
 * Extra role a spawn may have; None is the default zero value.
 */
namespace Assets._Controllable.BasicEntity
{
	public enum SpawnSpecialisation
	{
		None,
		Shield
	}
}
