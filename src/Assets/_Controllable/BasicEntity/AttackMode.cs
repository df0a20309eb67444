/*
 * Names three attack modes: Normal, Aggressive and Defensive.
 */
namespace Assets._Controllable.BasicEntity
{
	public enum AttackMode
	{
		Normal,
		Aggressive,
		Defensive
	}
}
