/*
 * Entity.CalculateHit reduces Magic damage by magic resistance and Physical damage by armor.
 */
namespace Assets._Controllable.BasicEntity
{
	public enum AttackPowerType
	{
		Physical,
		Magic
	}
}
