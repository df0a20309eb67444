/// <summary>
/// Stages of one pointer's press, as the pointer controllers report them.
/// </summary>
public enum PointerPhase
{
	Began,
	Moved,
	Ended
}
