// Stand-in for Daikon Forge GUI's dfLabel: keeps its text; nothing is drawn.
using UnityEngine;

public class dfLabel : dfControl
{
    [SerializeField] string text = "";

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
