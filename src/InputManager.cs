/*
 * Chooses which input controller (mouse, touch or pad) and which movement mode (joystick or tap)
 * are active, and keeps dependent systems subscribed to the current one. The state lives in static
 * fields and events, so the static Switch methods work from anywhere. Each switch disables and
 * unregisters the old controller before enabling the new one and notifying listeners. Update polls
 * for gamepads every frame and switches between pad and touch automatically. The class also
 * registers debug console commands that force an input type.
 */
using UnityEngine;

public class InputManager : Singleton<InputManager>
{
    // Fields
    public MouseController mouseController;

    public TouchController touchController;

    public PadController padController;

    /// <summary>
    /// The active controller; null before the first switch and after OnDestroy. PointerController
    /// is null while the pad is active.
    /// </summary>
    public static IInputController Controller;

    public static InputType InputType;
    public static MovementType MovementType;
    public static PointerController PointerController;

    // Events
    public static event System.Action<InputType> onInputTypeChanged;

    public static event System.Action<MovementType> onMovementTypeChanged;
    // Methods
    public static void SwitchInputType(InputType type)
    {
        // Teardown happens before InputType is overwritten. That way UnregisterEvents passes the
        // old type and removes the subscriptions that were actually registered.
        if (Controller != null)
        {
            Controller.Disable();
            Controller.Joystick.Disable();
            UnregisterEvents();
            if (PersistentSingleton<GUIManager>.instance != null && PersistentSingleton<GUIManager>.instance.GameLayout != null)
            {
                PersistentSingleton<GUIManager>.instance.GameLayout.HUDSkills.OnDisable();
            }
        }

        // An input type not listed here leaves Controller on the previous, now disabled,
        // controller, which is then enabled again below.
        switch (type)
        {
            case InputType.Mouse:
                Controller = Singleton<InputManager>.instance.mouseController;
                PointerController = Singleton<InputManager>.instance.mouseController;
                break;
            case InputType.Touch:
                Controller = Singleton<InputManager>.instance.touchController;
                PointerController = Singleton<InputManager>.instance.touchController;
                break;
				case InputType.Pad:
                Controller = Singleton<InputManager>.instance.padController;
                PointerController = null;
                break;
		}
        InputType = type;
        Controller.Enable();
        // The new controller's joystick is enabled only if joystick movement was already chosen;
        // in tap mode it stays off.
        if (MovementType == MovementType.Joystick)
        {
            Controller.Joystick.Enable();
        }
        RegisterEvents();
        if (PersistentSingleton<GUIManager>.instance != null && PersistentSingleton<GUIManager>.instance.GameLayout != null)
        {
            PersistentSingleton<GUIManager>.instance.GameLayout.HUDSkills.OnEnable();
        }
        if (onInputTypeChanged != null)
        {
            onInputTypeChanged(InputType);
        }
    }

    /// <summary>
    /// Each optional listener is registered only if its singleton exists. The controller itself is
    /// always registered, so Controller must be non-null here.
    /// </summary>
    public static void RegisterEvents()
    {
        if (Singleton<CameraController>.instance)
        {
            Singleton<CameraController>.instance.RegisterEvents(InputType);
        }
        if (Singleton<DrawSkillCatcher>.instance)
        {
            Singleton<DrawSkillCatcher>.instance.RegisterEvents(InputType);
        }
        if (Singleton<PingTargetManager>.instance)
        {
            Singleton<PingTargetManager>.instance.RegisterEvents(InputType);

        }
        Controller.RegisterEvents();
    }

    public static void UnregisterEvents()
    {
        if (Singleton<CameraController>.instance)
        {
            Singleton<CameraController>.instance.UnregisterEvents(InputType);

        }
        if (Singleton<DrawSkillCatcher>.instance)
        {
            Singleton<DrawSkillCatcher>.instance.UnregisterEvents(InputType);

        }
        if (Singleton<PingTargetManager>.instance)
        {
            Singleton<PingTargetManager>.instance.UnregisterEvents(InputType);

        }

        Controller.UnregisterEvents();
    }

    /// <summary>
    /// With no controller yet, this only stores the type. SwitchInputType applies it to the
    /// joystick later.
    /// </summary>
    public static void SwitchMovementType(MovementType type)
    {
        if (Controller != null)
        {
            switch (type)
            {
                case MovementType.Joystick:
                    Controller.Joystick.Enable();
                    break;
                case MovementType.Tap:
                    Controller.Joystick.Disable();
                    break;
            }
        }
        MovementType = type;

        if (onMovementTypeChanged != null)
        {
            onMovementTypeChanged(MovementType);
        }
    }

    protected override void OnDestroy()
    {
        if (Controller != null)
        {
            Controller.UnregisterEvents();
        }
        UnregisterCommands();
        // Clears the static references so they do not point at this destroyed object's
        // controllers. InputType and MovementType keep their last values.
        Controller = null;
        PointerController = null;
        base.OnDestroy();
    }

    private void Start()
    {
        // The input type is set first, so the movement switch that follows has a controller whose
        // joystick it can toggle.
        SwitchInputType(InputType.Touch);
        SwitchMovementType(MovementType.Tap);
        RegisterCommands();
    }

    private void Update()
    {
        // Checked every frame. In mouse or touch mode, a connected pad switches to pad with
        // joystick movement; when the last pad disconnects, input falls back to touch with tap
        // movement.
        if (InputType == InputType.Mouse || InputType == InputType.Touch)
        {
            if (AnyJoystickConnected())
            {
                SwitchInputType(InputType.Pad);
                SwitchMovementType(MovementType.Joystick);
            }
        }
        else if (InputType == InputType.Pad)
        {
            if (!AnyJoystickConnected())
            {
                SwitchInputType(InputType.Touch);
                SwitchMovementType(MovementType.Tap);
            }
        }
    }

    private static bool AnyJoystickConnected()
    {
        string[] names = Input.GetJoystickNames();
        for (int i = 0; i < names.Length; i++)
        {
            // Entries in the joystick name list can be empty strings, so only a non-empty name
            // counts as connected.
            if (!string.IsNullOrEmpty(names[i]))
            {
                return true;
            }
        }
        return false;
    }

    public static void RegisterCommands()
    {
        // Without a debug console nothing is registered. The camera commands additionally require
        // a camera controller.
        if (Singleton<DebugConsole>.instance == null)
        {
            return;
        }
        DebugConsole.RegisterCommand("inputMouse", EnableMouse);
        DebugConsole.RegisterCommand("inputTouch", EnableTouch);
        DebugConsole.RegisterCommand("inputPad", EnablePad);
		if (Singleton<CameraController>.instance != null)
		{
			DebugConsole.RegisterCommand("lookAtPlayer", CameraController.CMDLookAtPlayer);
		    DebugConsole.RegisterCommand("camrecord", ConsoleCommands.CameraRecordController);
		};
	}


    public static void UnregisterCommands()
    {
        if (Singleton<DebugConsole>.instance == null)
        {
            return;
        }
		DebugConsole.UnRegisterCommand("inputMouse");
		DebugConsole.UnRegisterCommand("inputTouch");
		DebugConsole.UnRegisterCommand("inputPad");
		if (Singleton<CameraController>.instance != null) {
			DebugConsole.UnRegisterCommand("lookAtPlayer");
			DebugConsole.UnRegisterCommand("camrecord");
		};
	}

	/// <summary>
	/// Console handlers return the text shown as the command's result; any arguments are ignored.
	/// </summary>
	static object EnableMouse(string[] args)
    {
        SwitchInputType(InputType.Mouse);
        return "Input: mouse";
    }

    static object EnableTouch(string[] args)
    {
        SwitchInputType(InputType.Touch);
        return "Input: touch";
    }

    static object EnablePad(string[] args)
    {
        SwitchInputType(InputType.Pad);
        return "Input: pad";
    }

    void OnLevelWasLoaded(int level)
    {
        // Resets the global click block whenever a scene loads.
        ClickableObject.blockAllClicks = false;
    }
}
