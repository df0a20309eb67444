/*
 * Entity skins; minion skins are split by melee or range and West or East.
 */
namespace Assets._Controllable.BasicEntity
{
	public enum SkinType
	{
		None,
		MinionMeeleWest,
		MinionMeeleEast,
		MinionRangeWest,
		MinionRangeEast,
		Worker,
		Chest
	}
}
