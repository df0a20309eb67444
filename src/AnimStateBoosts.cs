/// <summary>
/// Boost-driven variants a unit's animation can be played with.
/// </summary>
public enum AnimStateBoosts
{
	None,
	Slow,
	SlowMove,
	FastMove
}
