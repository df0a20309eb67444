using UnityEngine;

/// <summary>
/// The movement stick of an input controller: the direction the hero is steered in while it is
/// enabled.
/// </summary>
public interface IJoystick
{
	bool IsEnabled { get; }
	Vector2 Direction { get; }
	void Enable();
	void Disable();
}
