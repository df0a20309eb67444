/*
 * Visibility modes; Normal has value zero, so it is the default.
 */
namespace Assets._Controllable.BasicEntity
{
	public enum FowVisibilityState
	{
		Normal,
		AlwaysVisible,
		AlwaysRevealer,
		Concealed
	}
}
