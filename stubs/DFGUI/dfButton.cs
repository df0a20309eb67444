// Stand-in for Daikon Forge GUI's dfButton: keeps its text, sprite names and pressed state and
// fires its events (with Galmetec's onClick and DoClick); nothing is drawn.
using System;
using UnityEngine;

/// <summary>
/// Keeps text, sprite names and state as plain values. A new State is signalled as
/// OnButtonStateChanged and raised as ButtonStateChanged. A press sets Pressed, and a release sets
/// Focus or Default. DoClick runs the click path without the input check that HostClick makes, and
/// onClick fires before the click bubbles up.
/// </summary>
public class dfButton : dfControl
{
    public enum ButtonState
    {
        Default,
        Focus,
        Hover,
        Pressed,
        Disabled
    }

    [SerializeField] string text = "";
    [SerializeField] string backgroundSprite;
    [SerializeField] string focusSprite;
    [SerializeField] string hoverSprite;
    [SerializeField] string pressedSprite;
    [SerializeField] ButtonState state;

    public event Action<dfButton> onClick;
    public event PropertyChangedEventHandler<ButtonState> ButtonStateChanged;

    public dfButton()
    {
        canFocus = true;
    }

    public string Text
    {
        get { return text; }
        set { text = value; }
    }

    public string BackgroundSprite
    {
        get { return backgroundSprite; }
        set { backgroundSprite = value; }
    }

    public string FocusSprite
    {
        get { return focusSprite; }
        set { focusSprite = value; }
    }

    public string HoverSprite
    {
        get { return hoverSprite; }
        set { hoverSprite = value; }
    }

    public string PressedSprite
    {
        get { return pressedSprite; }
        set { pressedSprite = value; }
    }

    public ButtonState State
    {
        get { return state; }
        set
        {
            if (state == value)
                return;
            state = value;
            Signal("OnButtonStateChanged", this, value);
            if (ButtonStateChanged != null)
                ButtonStateChanged(this, value);
        }
    }

    public void DoClick()
    {
        OnClickHost(new dfMouseEventArgs(this));
    }

    protected override void OnPressed(bool pressed)
    {
        State = pressed ? ButtonState.Pressed : dfGUIManager.GetFocusedControl() == this ? ButtonState.Focus : ButtonState.Default;
    }

    protected override void OnClicked(dfMouseEventArgs args)
    {
        if (onClick != null)
            onClick(this);
    }

    public override string HostText
    {
        get { return Text; }
    }
}
