// Stand-in for Daikon Forge GUI's dfGUIManager: the root of a GUI; keeps which control has the
// focus and the screen size. Nothing is drawn.
using UnityEngine;

public class dfGUIManager : MonoBehaviour
{
    static dfControl focused;

    public static dfControl GetFocusedControl()
    {
        return focused;
    }

    public static void SetFocus(dfControl control)
    {
        if (focused == control)
            return;
        dfControl lost = focused;
        focused = control;
        if (lost)
            lost.RaiseFocus(control, lost, false);
        if (control)
            control.RaiseFocus(control, lost, true);
    }

    public Vector2 GetScreenSize()
    {
        return new Vector2(Screen.width, Screen.height);
    }

    public float PixelsToUnits()
    {
        return 2f / Screen.height;
    }

    public void SuspendRendering()
    {
    }

    public void ResumeRendering()
    {
    }
}
