// Stand-in for Daikon Forge GUI's dfCheckbox: a click toggles IsChecked (or, in a GroupContainer,
// checks it as a radio button) and fires CheckChanged; nothing is drawn.
using UnityEngine;

public class dfCheckbox : dfControl
{
    [SerializeField] bool isChecked;

    public event PropertyChangedEventHandler<bool> CheckChanged;

    public bool IsChecked
    {
        get { return isChecked; }
        set
        {
            if (isChecked == value)
                return;
            isChecked = value;
            Signal("OnCheckChanged", this, value);
            if (CheckChanged != null)
                CheckChanged(this, value);
        }
    }
}
