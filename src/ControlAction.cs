/// <summary>
/// Which event of a control counts as its selection or confirmation.
/// </summary>
public enum ControlAction
{
    Focus,
    Click,
    Down,
    Up
}
