// Stand-in for Daikon Forge GUI's dfTabstrip and dfTabContainer: the tabstrip's child controls are
// the tabs; a click on a tab selects it, fires SelectedIndexChanged and shows the page of the same
// index in its TabPages container (the other pages hidden). Nothing is drawn.
using UnityEngine;

public class dfTabstrip : dfControl
{
    [SerializeField] int selectedIndex;

    public dfTabContainer TabPages;

    public event PropertyChangedEventHandler<int> SelectedIndexChanged;

    public int SelectedIndex
    {
        get { return selectedIndex; }
        set
        {
            if (selectedIndex == value)
                return;
            selectedIndex = value;
            if (TabPages != null)
                TabPages.SelectedIndex = value;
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

public class dfTabContainer : dfControl
{
    [SerializeField] int selectedIndex;

    public int SelectedIndex
    {
        get { return selectedIndex; }
        set
        {
            selectedIndex = value;
            var pages = Controls;
            // Pages going out are hidden before the selected one shows.
            for (int i = 0; i < pages.Count; i++)
            {
                if (i != value)
                    pages[i].IsVisible = false;
            }
            if (value >= 0 && value < pages.Count)
                pages[value].IsVisible = true;
        }
    }
}
