/*
 * Melee or range, read through IAttackerControllable.WeaponType.
 */
namespace Assets._Controllable.BasicEntity
{
	public enum WeaponType
	{
		Melee,
		Range
	}
}
