// Stand-in for Daikon Forge GUI's dfTabstrip: its child controls are the tabs; a click on a tab
// selects it and fires SelectedIndexChanged. Nothing is drawn.
using UnityEngine;

public class dfTabstrip : dfControl
{
    [SerializeField] int selectedIndex;

    public event PropertyChangedEventHandler<int> SelectedIndexChanged;

    public int SelectedIndex
    {
        get { return selectedIndex; }
        set
        {
            if (selectedIndex == value)
                return;
            selectedIndex = value;
            Signal("OnSelectedIndexChanged", this, value);
            if (SelectedIndexChanged != null)
                SelectedIndexChanged(this, value);
        }
    }

    protected override void OnClicked(dfMouseEventArgs args)
    {
        var tabs = Controls;
        for (int i = 0; i < tabs.Count; i++)
        {
            if (args.Source != null && args.Source.transform.IsChildOf(tabs[i].transform))
                SelectedIndex = i;
        }
    }
}
