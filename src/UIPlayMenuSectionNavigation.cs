/*
 * Adapts pad navigation for the play menu. When a child menu is entered, it rewrites the third and
 * fourth slots of sections for PVP, offline or co-op. Whenever maps refresh, it rebuilds the
 * up/down links through the map list as a ring. In offline mode the practice button becomes the
 * first section's selection after showing, and both event handlers are attached in Initialize and
 * detached in Deinitialize.
 */
using UnityEngine;
using _GUI._Daikon.Menu.Play;

public class UIPlayMenuSectionNavigation : UISectionNavigation
{
    public UISection pvpRankedSection;
    public UISection pvpPlayButtonSection;
    public UISection offlineDifficultySection;
    public UISection offlinePlayButtonSection;
    public UISection coopDifficultySection;
    public UISection coopPlayButtonSection;

    public UISectionControl practiceButton;

    protected override void Initialize ()
    {
        base.Initialize();
        Menu.onChildMenuChange += OnPlayMenuModeChange;
        UIMapManager.onMapsRefreshed += OnMapsRefreshed;
    }

    protected override void Deinitialize ()
    {
        base.Deinitialize();
        Menu.onChildMenuChange -= OnPlayMenuModeChange;
        UIMapManager.onMapsRefreshed -= OnMapsRefreshed;
    }

    void OnPlayMenuModeChange (_GUI._Daikon.Core.UIMenu currentMenu, _GUI._Daikon.Core.UIMenu nextMenu)
    {
        // Arrays shorter than four are left untouched. PVP fills only slot 2 and nulls slot 3, and
        // a menu of none of the three types changes nothing.
        if (sections.Length >= 4)
        {
            if (nextMenu is UIPVPMenu)
            {
                sections[2] = pvpPlayButtonSection;
                sections[3] = null;
            }

            if (nextMenu is UIOfflinePlay)
            {
                sections[2] = offlineDifficultySection;
                sections[3] = offlinePlayButtonSection;
            }

            if (nextMenu is UICOOPMenu)
            {
                sections[2] = coopDifficultySection;
                sections[3] = coopPlayButtonSection;
            }
        }
    }

    protected override void ShowSection ()
    {
        base.ShowSection();

        //practice button will be first in offline mode
        if (NetworkManager.isOfflineMode)
        {
            practiceButton.SelectOnUp = null;
            practiceButton.SelectOnDown = null;
            sections[0].selectedChild = practiceButton;
        }
    }

    public void OnMapsRefreshed ()
    {
        var mapsList = sections[1];
        // Re-initialized before sectionControls is read, so links are built over the list as it
        // stands after Initialize; an empty list leaves everything unlinked.
        mapsList.Initialize();

        if (mapsList.sectionControls.Length == 0)
        {
            return;
        }

        var firstMap = mapsList.sectionControls[0];
        var lastMap = mapsList.sectionControls[mapsList.sectionControls.Length - 1];

        for(var i = 0; i < mapsList.sectionControls.Length; i++)
        {
            var mapSectionControl = mapsList.sectionControls[i];
            if (i > 0)
            {
                mapSectionControl.SelectOnUp = mapsList.sectionControls[i - 1].Control;
            }

            if (i < mapsList.sectionControls.Length - 1)
            {
                mapSectionControl.SelectOnDown = mapsList.sectionControls[i + 1].Control;
            }
        }

        // Closes the ring: with three maps, Up from map 0 goes to map 2 and Down from map 2 goes
        // to map 0; with one map, the single control links to itself.
        firstMap.SelectOnUp = lastMap.Control;
        lastMap.SelectOnDown = firstMap.Control;

        mapsList.selectedChild = firstMap;
    }
}
