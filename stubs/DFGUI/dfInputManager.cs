// Stand-in for Daikon Forge GUI's dfInputManager (with the game's AllowedForEventControls: when
// the list is not empty, only the controls in it take clicks). Input comes from the host.
using System.Collections.Generic;
using UnityEngine;

public class dfInputManager : MonoBehaviour
{
    static List<dfControl> allowedForEventControls = new List<dfControl>();

    public static List<dfControl> AllowedForEventControls
    {
        get { return allowedForEventControls ?? (allowedForEventControls = new List<dfControl>()); }
        set { allowedForEventControls = value; }
    }

    public static dfControl ControlUnderMouse { get; internal set; }

    [SerializeField] bool useMouse = true;
    [SerializeField] bool useTouch = true;

    public bool UseMouse
    {
        get { return useMouse; }
        set { useMouse = value; }
    }

    public bool UseTouch
    {
        get { return useTouch; }
        set { useTouch = value; }
    }
}
