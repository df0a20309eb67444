/// <summary>
/// Kinds of teleport. Default is the value an unset field of this type gets.
/// </summary>
public enum TeleportType
{
	Default,
	Closer,
	Further
}
