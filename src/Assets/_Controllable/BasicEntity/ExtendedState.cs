/*
 * Power-of-two flags, so one value can hold several at once.
 */
namespace Assets._Controllable.BasicEntity
{
	[System.Flags]
	public enum ExtendedState
	{
		None = 0,
		Invulnerable = 1,
		Invisible = 2,
		Untargetable = 4,
		Channeling = 8
	}
}
