using UnityEngine;

/// <summary>
/// Pad navigation between controls: while this control has the focus and the pad is the input,
/// the arrow directions move the focus to the control named for that direction.
/// </summary>
public class ControlNavigation : MonoBehaviour
{
    public dfControl SelectOnUp;
    public dfControl SelectOnDown;
    public dfControl SelectOnLeft;
    public dfControl SelectOnRight;

    public ControlAction selectAction = ControlAction.Focus;
    public ControlAction confirmAction = ControlAction.Click;

    /// <summary>
    /// The control takes the focus when the mouse pointer moves onto it.
    /// </summary>
    public bool FocusOnMouseEnter;

    private dfControl control;
    private bool mouseOver;
    public dfControl Control
    {
        get
        {
            if (control == null)
                control = GetComponent<dfControl>();
            return control;
        }
    }

    protected virtual void Update()
    {
        if (FocusOnMouseEnter)
            FocusIfMouseEntered();

        if (InputManager.InputType != InputType.Pad || Control == null || !Control.ContainsFocus)
            return;

        if (InputController.ControlFocusUsed)
            return;

        dfControl next = null;
        if (Input.GetKeyDown(KeyCode.UpArrow))
            next = SelectOnUp;
        else if (Input.GetKeyDown(KeyCode.DownArrow))
            next = SelectOnDown;
        else if (Input.GetKeyDown(KeyCode.LeftArrow))
            next = SelectOnLeft;
        else if (Input.GetKeyDown(KeyCode.RightArrow))
            next = SelectOnRight;

        if (next != null && next.IsVisible && next.IsEnabled)
        {
            InputController.ControlFocusUsed = true;
            Select(next);
        }
    }

    private void FocusIfMouseEntered()
    {
        dfGUIManager manager = Control != null ? Control.GetManager() : null;
        if (manager == null)
            return;
        Vector2 pointer = manager.ScreenToGui(Input.mousePosition);
        bool over = Control.IsVisible && Control.GetScreenRect().Contains(pointer);
        if (over && !mouseOver)
            Control.Focus();
        mouseOver = over;
    }

    protected virtual void Select(dfControl control)
    {
        if (control != null)
            control.Focus();
    }
}
