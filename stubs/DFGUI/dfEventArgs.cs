// Stand-in for Daikon Forge GUI's event arguments and event delegates (dfControlEventArgs,
// dfMouseEventArgs, dfTouchEventArgs, dfDragEventArgs, dfFocusEventArgs, ...): plain values.
using UnityEngine;

/// <summary>
/// Event arguments are plain values. Use marks them as used, and dfControl then skips its messages
/// and handlers for them but still passes them on to the parent controls.
/// </summary>
public delegate void MouseEventHandler(dfControl control, dfMouseEventArgs mouseEvent);
public delegate void DragEventHandler(dfControl control, dfDragEventArgs dragEvent);
public delegate void FocusEventHandler(dfControl control, dfFocusEventArgs args);
public delegate void PropertyChangedEventHandler<T>(dfControl control, T value);

public class dfControlEventArgs
{
    public dfControlEventArgs(dfControl source)
    {
        Source = source;
    }

    public dfControl Source { get; internal set; }
    public bool Used { get; private set; }

    public void Use()
    {
        Used = true;
    }
}

public class dfMouseEventArgs : dfControlEventArgs
{
    /// <summary>
    /// A left single click with a default position, ray and wheel delta, as DoClick sends it.
    /// </summary>
    public dfMouseEventArgs(dfControl source) : base(source)
    {
        Buttons = dfMouseButtons.Left;
        Clicks = 1;
    }

    public dfMouseEventArgs(dfControl source, dfMouseButtons button, int clicks, Ray ray, Vector2 location, float wheel) : base(source)
    {
        Buttons = button;
        Clicks = clicks;
        Ray = ray;
        Position = location;
        WheelDelta = wheel;
    }

    public dfMouseButtons Buttons { get; private set; }
    public int Clicks { get; private set; }
    public float WheelDelta { get; private set; }
    public Vector2 Position { get; set; }
    public Ray Ray { get; set; }
}

public class dfTouchEventArgs : dfMouseEventArgs
{
    public dfTouchEventArgs(dfControl source) : base(source)
    {
    }
}

public class dfDragEventArgs : dfControlEventArgs
{
    public dfDragEventArgs(dfControl source) : base(source)
    {
    }

    public dfDragDropState State { get; set; }
    public object Data { get; set; }
    public dfControl Target { get; set; }
    public Vector2 Position { get; set; }
}

public class dfFocusEventArgs : dfControlEventArgs
{
    public dfFocusEventArgs(dfControl source, dfControl gotFocus, dfControl lostFocus) : base(source)
    {
        GotFocus = gotFocus;
        LostFocus = lostFocus;
    }

    public dfControl GotFocus { get; private set; }
    public dfControl LostFocus { get; private set; }
}

[System.Flags]
public enum dfMouseButtons
{
    None = 0,
    Left = 1,
    Right = 2,
    Middle = 4
}

public enum dfDragDropState
{
    None,
    Dragging,
    Dropped,
    Denied,
    Cancelled,
    CancelledNoTarget
}
