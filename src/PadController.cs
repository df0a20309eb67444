using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Gamepad input: buttons and analog axes read through the input axes named after them, the left
/// stick steering the hero, A B X Y casting the skills, teleport and ping.
/// </summary>
public class PadController : InputController
{
	public enum ControllerButtons
	{
		BUTA,
		BUTB,
		BUTX,
		BUTY,
		LB,
		RB,
		BACK,
		START,
		LTRIGGER,
		RTRIGGER,
		UP,
		DOWN,
		LEFT,
		RIGHT,
		LEFTSTICK_UP,
		LEFTSTICK_DOWN,
		LEFTSTICK_LEFT,
		LEFTSTICK_RIGHT,
		RIGHTSTICK_UP,
		RIGHTSTICK_DOWN,
		RIGHTSTICK_LEFT,
		RIGHTSTICK_RIGHT
	}

	public enum ControllerAnalogs
	{
		LEFTX,
		LEFTY,
		RIGHTX,
		RIGHTY,
		LT,
		RT
	}

	/// <summary>
	/// A stick or trigger counts as a pressed button past this deflection.
	/// </summary>
	public float buttonThreshold = 0.5f;

	private readonly InputJoystick joystick = new InputJoystick();
	private readonly HashSet<ControllerButtons> downNow = new HashSet<ControllerButtons>();
	private readonly HashSet<ControllerButtons> downBefore = new HashSet<ControllerButtons>();
	private int lastPolledFrame = -1;

	public override IJoystick Joystick
	{
		get { return joystick; }
	}

	public float getAnalog(ControllerAnalogs analog)
	{
		return Input.GetAxis(analog.ToString());
	}

	public Vector2 getAnalogVec2(ControllerAnalogs x, ControllerAnalogs y)
	{
		return new Vector2(getAnalog(x), getAnalog(y));
	}

	/// <summary>
	/// True while the button is held.
	/// </summary>
	public bool isDown(ControllerButtons button)
	{
		Poll();
		return downNow.Contains(button);
	}

	/// <summary>
	/// True only on the frame the button went down.
	/// </summary>
	public bool isPressed(ControllerButtons button)
	{
		Poll();
		return downNow.Contains(button) && !downBefore.Contains(button);
	}

	private void Poll()
	{
		if (lastPolledFrame == Time.frameCount)
			return;
		lastPolledFrame = Time.frameCount;

		downBefore.Clear();
		downBefore.UnionWith(downNow);
		downNow.Clear();
		foreach (ControllerButtons button in Enum.GetValues(typeof(ControllerButtons)))
		{
			if (ReadButton(button))
				downNow.Add(button);
		}
	}

	private bool ReadButton(ControllerButtons button)
	{
		switch (button)
		{
			// A stick pushed up reads a negative Y, as the calibration and the free-fly camera take it.
			case ControllerButtons.LEFTSTICK_UP:
				return getAnalog(ControllerAnalogs.LEFTY) < -buttonThreshold;
			case ControllerButtons.LEFTSTICK_DOWN:
				return getAnalog(ControllerAnalogs.LEFTY) > buttonThreshold;
			case ControllerButtons.LEFTSTICK_RIGHT:
				return getAnalog(ControllerAnalogs.LEFTX) > buttonThreshold;
			case ControllerButtons.LEFTSTICK_LEFT:
				return getAnalog(ControllerAnalogs.LEFTX) < -buttonThreshold;
			case ControllerButtons.RIGHTSTICK_UP:
				return getAnalog(ControllerAnalogs.RIGHTY) < -buttonThreshold;
			case ControllerButtons.RIGHTSTICK_DOWN:
				return getAnalog(ControllerAnalogs.RIGHTY) > buttonThreshold;
			case ControllerButtons.RIGHTSTICK_RIGHT:
				return getAnalog(ControllerAnalogs.RIGHTX) > buttonThreshold;
			case ControllerButtons.RIGHTSTICK_LEFT:
				return getAnalog(ControllerAnalogs.RIGHTX) < -buttonThreshold;
			case ControllerButtons.LTRIGGER:
				return getAnalog(ControllerAnalogs.LT) > buttonThreshold;
			case ControllerButtons.RTRIGGER:
				return getAnalog(ControllerAnalogs.RT) > buttonThreshold;
			default:
				return Input.GetAxis(button.ToString()) > buttonThreshold;
		}
	}

	protected override void Update()
	{
		base.Update();
		Poll();

		joystick.Direction = getAnalogVec2(ControllerAnalogs.LEFTX, ControllerAnalogs.LEFTY);
		// Before the main scene (the updater, its calibration) there is no player to steer.
		if (Assets._Manager.PlayerManager.instance == null)
			return;
		if (joystick.IsEnabled && InputDispatcher != null && Hero != null && Hero.IsAlive)
		{
			Vector2 dir = joystick.Direction;
			Hero.DirectionOfJoy = new Vector3(dir.x, 0, -dir.y);
		}

		if (isPressed(ControllerButtons.BUTA))
			ActivateSkill(0);
		if (isPressed(ControllerButtons.BUTB))
			ActivateSkill(1);
		if (isPressed(ControllerButtons.BUTX))
			ActivateSkill(2);
		if (isPressed(ControllerButtons.BUTY))
			CastTeleport();
		if (isPressed(ControllerButtons.BACK))
			ActivatePing();
	}
}
