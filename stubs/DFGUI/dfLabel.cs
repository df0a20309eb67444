// Stand-in for Daikon Forge GUI's dfLabel: keeps its text and style values; nothing is drawn.
using UnityEngine;

public class dfLabel : dfControl
{
    [SerializeField] string text = "";
    [SerializeField] float textScale = 1f;
    [SerializeField] Color32 bottomColor = new Color32(255, 255, 255, 255);
    [SerializeField] bool showGradient;

    public string Text
    {
        get { return text; }
        // Only stores the value, whereas Daikon Forge's dfLabel also checks for a change and
        // invalidates the control.
        set { text = value; }
    }

    public float TextScale
    {
        get { return textScale; }
        set { textScale = value; }
    }

    public Color32 BottomColor
    {
        get { return bottomColor; }
        set { bottomColor = value; }
    }

    public bool ShowGradient
    {
        get { return showGradient; }
        set { showGradient = value; }
    }

    public override string HostText
    {
        get { return Text; }
    }
}
