/// <summary>
/// Ways of steering a unit: by tap or by joystick.
/// </summary>
public enum MovementType
{
	Tap,
	Joystick
}
