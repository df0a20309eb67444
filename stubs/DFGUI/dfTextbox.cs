// Stand-in for Daikon Forge GUI's dfTextbox: keeps its text and fires TextChanged when it changes.
using UnityEngine;

public class dfTextbox : dfControl
{
    [SerializeField] string text = "";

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
            Signal("OnTextChanged", this, value);
            if (TextChanged != null)
                TextChanged(this, value);
        }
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
