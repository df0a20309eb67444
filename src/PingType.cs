/// <summary>
/// Ping kinds: attack or defend an entity, push or retreat.
/// </summary>
public enum PingType
{
	Attack,
	Defend,
	Push,
	Retreat
}
