using UnityEngine;

/// <summary>
/// A joystick whose direction is set by its controller each frame; zero while disabled.
/// </summary>
public class InputJoystick : IJoystick
{
	private bool isEnabled;
	private Vector2 direction;

	public bool IsEnabled
	{
		get { return isEnabled; }
	}

	public Vector2 Direction
	{
		get { return isEnabled ? direction : Vector2.zero; }
		set { direction = value.sqrMagnitude > 1f ? value.normalized : value; }
	}

	public void Enable()
	{
		isEnabled = true;
	}

	public void Disable()
	{
		isEnabled = false;
		direction = Vector2.zero;
	}
}
