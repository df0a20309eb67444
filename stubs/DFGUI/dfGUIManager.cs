// Stand-in for Daikon Forge GUI's dfGUIManager: the root of a GUI; keeps which control has the
// focus and the screen size. Nothing is drawn; while its rendering is suspended, its controls are
// not on the screen.
using UnityEngine;

public class dfGUIManager : MonoBehaviour
{
    static dfControl focused;

    [SerializeField] Camera renderCamera;
    [SerializeField] int fixedWidth = 1280;
    [SerializeField] int fixedHeight = 720;

    public int FixedWidth
    {
        get { return fixedWidth; }
        set { fixedWidth = value; }
    }

    public int FixedHeight
    {
        get { return fixedHeight; }
        set { fixedHeight = value; }
    }

    // The camera the GUI would be drawn with: the one on this GameObject or below it.
    public Camera RenderCamera
    {
        get
        {
            if (renderCamera == null)
                renderCamera = GetComponentInChildren<Camera>();
            return renderCamera;
        }
        set { renderCamera = value; }
    }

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
        return 2f / fixedHeight;
    }

    // Screen pixels (origin bottom left) to GUI pixels (origin top left).
    public Vector2 ScreenToGui(Vector2 position)
    {
        return new Vector2(position.x, Screen.height - position.y);
    }

    public void Render()
    {
    }

    public bool RenderingSuspended { get; private set; }

    public void SuspendRendering()
    {
        RenderingSuspended = true;
    }

    public void ResumeRendering()
    {
        RenderingSuspended = false;
    }
}
