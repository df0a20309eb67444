// Stand-in for Daikon Forge GUI's dfRichTextLabel: keeps its markup text, font size and scroll
// position; nothing is drawn, so the content is as large as the control.
using UnityEngine;

public class dfRichTextLabel : dfControl
{
    [SerializeField] string text = "";
    [SerializeField] int fontSize = 16;
    [SerializeField] Vector2 scrollPosition;

    public string Text
    {
        get { return text; }
        set { text = value; }
    }

    public int FontSize
    {
        get { return fontSize; }
        set { fontSize = value; }
    }

    public Vector2 ScrollPosition
    {
        get { return scrollPosition; }
        set { scrollPosition = value; }
    }

    public Vector2 ContentSize
    {
        get { return Size; }
    }

    public override string HostText
    {
        get { return Text; }
    }
}
