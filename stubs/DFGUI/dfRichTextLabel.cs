// Stand-in for Daikon Forge GUI's dfRichTextLabel: keeps its markup text; nothing is drawn.
using UnityEngine;

public class dfRichTextLabel : dfControl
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
