/// <summary>
/// Turns a navigable control's selection, made by gamepad through Select or by the mouse event
/// chosen in selectAction, into an onSelect event that UISection listens to.
/// </summary>
public class UISectionControl : ControlNavigation 
{
    void Awake()
    {
        // Only the mouse event matching selectAction is hooked, and OnDestroy unhooks by the same
        // switch, so both must see the same selectAction.
        switch (selectAction)
        {
            case ControlAction.Down:
                Control.MouseDown += OnMouseSelect;
                break;
            case ControlAction.Click:
                Control.Click += OnMouseSelect;
                break;
            case ControlAction.Up:
                Control.MouseUp += OnMouseSelect;
                break;
        }
    }

    void OnDestroy()
    {
        switch (selectAction)
        {
            case ControlAction.Down:
                Control.MouseDown -= OnMouseSelect;
                break;
            case ControlAction.Click:
                Control.Click -= OnMouseSelect;
                break;
            case ControlAction.Up:
                Control.MouseUp -= OnMouseSelect;
                break;
        }
    }
    public delegate void OnSelect(dfControl sectionControl);
    public event OnSelect onSelect;

    public void Select()
    {
        Select(this.Control);
    }

    protected override void Select(dfControl control)
    {
        base.Select(control);

        if (onSelect != null)
        {
            onSelect(control);
        }
    }

    /// <summary>
    /// Mouse selection raises onSelect without calling base.Select, unlike the override above.
    /// </summary>
    protected void OnMouseSelect(dfControl control, dfMouseEventArgs args)
    {
        if (onSelect != null)
        {
            onSelect(control);
        }
    }

}
