/// <summary>
/// The kinds of player input an IInputController can stand for.
/// </summary>
public enum InputType
{
	Mouse,
	Touch,
	Pad
}
