/*
 * Lets gamepad shoulder buttons cycle through the character menu's three filter checkboxes,
 * wrapping around at either end. Initialize collects the checkboxes in left, middle, right order,
 * and ShowSection syncs currentPanel to the first one that is checked. Update calls Previous on LB
 * and Next on RB while the menu is visible.
 */
using System.Collections.Generic;
using UnityEngine;
using _GUI._Daikon.Menu.Profile;

public class UICharacterMenuSectionNavigation : UISectionNavigation {

    /// <summary>
    /// Filled lazily by the CharacterMenu property from a component on the same GameObject.
    /// </summary>
    UICharacterMenu characterMenu;


    List<dfCheckbox> filterPanelButtons;
    /// <summary>
    /// Index into filterPanelButtons. If no checkbox is checked when ShowSection runs, it keeps its
    /// previous value.
    /// </summary>
    int currentPanel;
    
    public UICharacterMenu CharacterMenu
    {
        get
        {
            if (characterMenu == null)
            {
                characterMenu = GetComponent<UICharacterMenu>();
            }
            return characterMenu;
        }
    }

    protected override void Initialize()
    {
        base.Initialize();
        filterPanelButtons = new List<dfCheckbox>();
        filterPanelButtons.Add(CharacterMenu.filterPanel.leftFilter);
        filterPanelButtons.Add(CharacterMenu.filterPanel.middleFilter);
        filterPanelButtons.Add(CharacterMenu.filterPanel.rightFilter);
    }

    protected override void ShowSection()
    {
        base.ShowSection();

        for (int i = 0; i < filterPanelButtons.Count; i++)
        {
            if (filterPanelButtons[i].IsChecked)
            {
                currentPanel = i;

                break;
            }
        }
    }

    /// <summary>
    /// Steps back one filter and wraps from the first to the last; for example, from 0 it goes to
    /// 2, the right filter.
    /// </summary>
    public override void Previous()
    {
        if (currentPanel - 1 >= 0)
        {
            filterPanelButtons[--currentPanel].IsChecked = true;
        }
        else
        {
            currentPanel = filterPanelButtons.Count - 1;

            filterPanelButtons[currentPanel].IsChecked = true;

        }

    }
    /// <summary>
    /// Steps forward one filter and wraps from the last back to 0.
    /// </summary>
    public override void Next()
    {
        if (currentPanel + 1 < filterPanelButtons.Count)
        {
            filterPanelButtons[++currentPanel].IsChecked = true;
        }
        else
        {
            currentPanel = 0;
            filterPanelButtons[currentPanel].IsChecked = true;
        }

    }

    public override void Update()
    {
       if (CharacterMenu.IsVisible && InputManager.InputType == InputType.Pad)
		{
			if (Singleton<InputManager>.instance.padController.isPressed(PadController.ControllerButtons.LB))
			{
				Previous();
			}
			
			if (Singleton<InputManager>.instance.padController.isPressed(PadController.ControllerButtons.RB))
			{
				Next();
			}
		}
    }
}
