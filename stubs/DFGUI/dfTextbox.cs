// Stand-in for Daikon Forge GUI's dfTextbox: keeps its text and fires TextChanged when it changes.
using UnityEngine;

public class dfTextbox : dfControl
{
    [SerializeField] string text = "";
    [SerializeField] int cursorIndex;
    [SerializeField] Color32 selectionBackground = new Color32(0, 105, 210, 255);

    public dfTextbox()
    {
        canFocus = true;
    }

    public event PropertyChangedEventHandler<string> TextChanged;

    public string Text
    {
        get { return text; }
        set
        {
            value = value ?? "";
            if (text == value)
                return;
            text = value;
            cursorIndex = Mathf.Min(cursorIndex, text.Length);
            Signal("OnTextChanged", this, value);
            if (TextChanged != null)
                TextChanged(this, value);
        }
    }

    public int CursorIndex
    {
        get { return cursorIndex; }
        set { cursorIndex = Mathf.Clamp(value, 0, text.Length); }
    }

    public Color32 SelectionBackgroundColor
    {
        get { return selectionBackground; }
        set { selectionBackground = value; }
    }

    public override string HostText
    {
        get { return Text; }
    }

    // Host: the text typed into the box, as typing would set it.
    public void HostType(string value)
    {
        if (!AcceptsInput)
            return;
        Focus();
        Text = value;
    }
}
