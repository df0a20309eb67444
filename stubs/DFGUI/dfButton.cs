// Stand-in for Daikon Forge GUI's dfButton: keeps its text and state and fires its events;
// nothing is drawn.
using UnityEngine;

public class dfButton : dfControl
{
    [SerializeField] string text = "";

    public dfButton()
    {
        canFocus = true;
    }

    public string Text
    {
        get { return text; }
        set { text = value; }
    }

    public override string HostText
    {
        get { return Text; }
    }
}
