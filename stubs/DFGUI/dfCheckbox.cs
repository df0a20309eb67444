// Stand-in for Daikon Forge GUI's dfCheckbox: a click toggles IsChecked (or, in a GroupContainer,
// checks it and unchecks the others as a radio button) and fires CheckChanged; nothing is drawn.
using UnityEngine;

public class dfCheckbox : dfControl
{
    [SerializeField] bool isChecked;
    [SerializeField] dfControl group;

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
            if (value && group != null)
            {
                foreach (var other in group.GetComponentsInChildren<dfCheckbox>())
                {
                    if (other != this && other.group == group)
                        other.IsChecked = false;
                }
            }
        }
    }

    public dfControl GroupContainer
    {
        get { return group; }
        set { group = value; }
    }

    // Galmetec's addition: sets the check without firing CheckChanged.
    public void SetIsChecked(bool value)
    {
        isChecked = value;
    }

    protected override void OnClicked(dfMouseEventArgs args)
    {
        IsChecked = group == null ? !isChecked : true;
    }

    public override string HostText
    {
        get
        {
            var label = GetComponentInChildren<dfLabel>();
            return label != null ? label.Text : "";
        }
    }
}
