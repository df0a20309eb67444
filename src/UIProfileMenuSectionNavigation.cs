/*
 * Builds pad navigation over the profile menu's character cards, laid out four per row. On show,
 * RefreshAll picks the first visible card if the selection is empty or hidden, then clears and
 * relinks every visible card left/right in a ring and up/down by column. It then re-initializes
 * the section and starts two coroutines: one selects the chosen card at end of frame, the other
 * polls the bumpers and triggers to switch filters and pages.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using _GUI._Daikon.Menu.Profile;

public class UIProfileMenuSectionNavigation : UISectionNavigation
{
	public _GUI._Daikon.Menu.Profile.UIProfileMenu ProfileMenu
	{
		get
		{
			if(profileMenu == null)
			{
				profileMenu = GetComponent<UIProfileMenu>();
			}

			return profileMenu;
		}
	}
	private UIProfileMenu profileMenu;

    /// <summary>
    /// Cards per row; SetUpConnections uses it to split a list index into row (i / inRow) and
    /// column (i % inRow).
    /// </summary>
    private int inRow = 4;

    protected override void ShowSection ()
    {
        base.ShowSection();
        RefreshAll();
    }

    public void RefreshAll()
    {
		if(!ProfileMenu.IsVisible)
			return;

        var firstHero = ProfileMenu.CharactersList.GetComponent<UISection>();
        //If hero was not selected refresh and select first hero
        if (firstHero.selectedChild == null || !firstHero.selectedChild.GetComponent<dfControl>().IsVisible)
        {
            // FirstOrDefault yields null when no card is visible, and the selection is then
            // cleared.
            var firstVisible = ProfileMenu.CharactersList.Controls.FirstOrDefault(a => a.GetComponent<dfControl>().IsVisible);
            firstHero.selectedChild = firstVisible != null ? firstVisible.GetComponent<UISectionControl>() : null;
        }

        // Indices in the loop and in SetUpConnections are positions in this filtered list of
        // visible cards with a UISectionControl, not in CharactersList.
        var characterControls =
            ProfileMenu.CharactersList.Controls.Where(a => a.IsVisible && a.GetComponent<UISectionControl>() != null);

        //Refresh Neighbours, so so some functionality after visibility refresh
        for (var i = 0; i < characterControls.Count; i++)
        {
            UISectionControl mySectionController = characterControls[i].gameObject.GetComponent<UISectionControl>();
            if (mySectionController == null)
            {
                Debug.LogWarning("Null", characterControls[i]);
                continue;
            }

            //Clear neighbours
            mySectionController.SelectOnLeft = null;
            mySectionController.SelectOnRight = null;
            mySectionController.SelectOnUp = null;
            mySectionController.SelectOnDown = null;

            // SetUpConnections fills only sides that are still null, so clearing all four first
            // forces every link to be recomputed for the current visible order.
            SetUpConnections(mySectionController, i, characterControls);
        }

        ProfileMenu.CharactersList.GetComponent<UISection>().Initialize();

        StartCoroutine(SelectFirstHero());
        StartCoroutine(CheckForTriggers());
    }

    /// <summary>
    /// Left and right wrap around the whole list: with six cards, Left of card 0 is (−1 + 6) % 6 =
    /// 5 and Right of card 5 is 12 % 6 = 0. Adding Count once keeps the index non-negative before
    /// the modulo.
    /// </summary>
    private void SetUpConnections(UISectionControl currentSectionControl, int i, dfList<dfControl> visibleCharacters)
    {
        //We connect only those neighbor sides that are not set (equal to null)
        if (currentSectionControl.SelectOnLeft == null)
        {
            var temp = i - 1;
            //Add for no minus numbers. Added up to  three times. There are never more children of this control.
            temp += visibleCharacters.Count;
            temp %= visibleCharacters.Count;
            currentSectionControl.SelectOnLeft = visibleCharacters[temp];
        }
        if (currentSectionControl.SelectOnRight == null)
        {
            var temp = i + 1;
            //Add for no minus numbers. Added up to  three times. There are never more children of this control.
            temp += visibleCharacters.Count;
            temp %= visibleCharacters.Count;
            currentSectionControl.SelectOnRight = visibleCharacters[temp];
        }
        // Down is set only when a card exists exactly one row below. With ten cards, card 2 has
        // column 2 and row 0, divModus is 10 / 4 + 1 = 3, and the row becomes (0 + 1 + 3) % 3 = 1,
        // so Down is card 6.
        if (currentSectionControl.SelectOnDown == null && visibleCharacters.Count > i + inRow)
        {
            var mod = i % inRow;
            var div = i / inRow;
            var divModus = (visibleCharacters.Count / inRow) + 1;
            //Add for no minus numbers.
            div++;
            div += divModus;
            div %= divModus;

            var temp = div * inRow + mod;
            currentSectionControl.SelectOnDown = visibleCharacters[temp];
        }
        // Up wraps to the bottom of the same column, with divModus counting the rows that hold
        // this column. With ten cards, card 1 gets row (−1 + 3) % 3 = 2, so Up is card 9. Card 3
        // has column 3 ≥ 10 % 4, so only two rows count and Up is card 7.
        if (currentSectionControl.SelectOnUp == null)
        {
            var mod = i % inRow;
            var div = i / inRow;
            var divModus = visibleCharacters.Count / inRow + 1;
            if (mod % inRow >= visibleCharacters.Count % inRow)
            {
                divModus--;
            }
            //Add for no minus numbers.
            div--;
            div += divModus;
            div %= divModus;

            var temp = div * inRow + mod;
            currentSectionControl.SelectOnUp = visibleCharacters[temp];
        }
    }


    /// <summary>
    /// Clears all four links on every card in CharactersList, hidden ones included, then calls
    /// OnShow for this control with true.
    /// </summary>
    public void RefreshNeighbors()
    {
        for (int i = 0; i < ProfileMenu.CharactersList.Controls.Count; ++i)
        {
            var control = ProfileMenu.CharactersList.Controls[i];
            var sectionControl = control.GetComponent<UISectionControl>();

            if (sectionControl == null)
            {
                Debug.Log("sect cont null", control);
                continue;
            }

            //Clear neighbours
            sectionControl.SelectOnUp = null;
            sectionControl.SelectOnDown = null;
            sectionControl.SelectOnLeft = null;
            sectionControl.SelectOnRight = null;
        }

        OnShow(GetComponent<dfControl>(), true);
    }

    IEnumerator SelectFirstHero ()
    {
        // Selects the section's chosen card one frame end later, only if the menu is still visible
        // and a card is chosen.
        yield return new WaitForEndOfFrame ();

        if (ProfileMenu.IsVisible && ProfileMenu.CharactersList.GetComponent<UISection>().selectedChild != null)
            ProfileMenu.CharactersList.GetComponent<UISection>().selectedChild.Select();
    }

    /// <summary>
    /// Set while a polling loop runs, so repeated RefreshAll calls start at most one; cleared when
    /// the loop ends so a later refresh can start another.
    /// </summary>
    bool checkingTriggers;
    IEnumerator CheckForTriggers ()
    {
        if (checkingTriggers)
            yield break;

        checkingTriggers = true;

        yield return new WaitForEndOfFrame ();

        //Check for LB click while window is visible and input type is Pad
        while (profileMenu.IsVisible && InputManager.InputType == InputType.Pad)
        {
            yield return new WaitForEndOfFrame ();

            // Bumpers step the filter and relink the cards, since the visible set can change;
            // triggers flip pages with null event arguments.
            if (Singleton<InputManager>.instance.padController.isPressed(PadController.ControllerButtons.LB))
            {
                _GUI._Daikon.Menu.Profile.UIProfileMenu.instance.filterPanel.SetPreviousFilter ();
                _GUI._Daikon.Menu.Profile.UIProfileMenu.instance.RefreshNeighbors ();
            }

            if (Singleton<InputManager>.instance.padController.isPressed(PadController.ControllerButtons.RB))
            {
                _GUI._Daikon.Menu.Profile.UIProfileMenu.instance.filterPanel.SetNextFilter ();
                _GUI._Daikon.Menu.Profile.UIProfileMenu.instance.RefreshNeighbors ();
            }

            if (Singleton<InputManager>.instance.padController.isPressed(PadController.ControllerButtons.LTRIGGER))
            {
                _GUI._Daikon.Menu.Profile.UIProfileMenu.instance.PagesChanger.PreviousPage (null, null);
            }

            if (Singleton<InputManager>.instance.padController.isPressed(PadController.ControllerButtons.RTRIGGER))
            {
                _GUI._Daikon.Menu.Profile.UIProfileMenu.instance.PagesChanger.NextPage (null, null);
            }
        }

        checkingTriggers = false;
    }
}
