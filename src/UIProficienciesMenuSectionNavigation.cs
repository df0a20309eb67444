/*
 * Drives the proficiencies menu from the pad. Each time the section shows, it waits to the end of
 * the frame and, if the menu is still visible, focuses the proficiency item's zipper container; in
 * every Update while visible, pressing X under pad input resets the menu.
 */
using Assets._OutGame;
using System.Collections;

using UnityEngine;

public class UIProficienciesMenuSectionNavigation : UISectionNavigation
{
	public Assets._OutGame.ProficienciesMenu ProficienciesMenu
	{
		get
		{
			if(proficienciesMenu == null)
			{
				proficienciesMenu = GetComponent<Assets._OutGame.ProficienciesMenu>();
			}

			return proficienciesMenu;
		}
	}
	private Assets._OutGame.ProficienciesMenu proficienciesMenu;

	protected override void ShowSection ()
	{
		base.ShowSection ();

		StartCoroutine (SelectFirstProficiency ());
	}

	IEnumerator SelectFirstProficiency ()
	{
		yield return new WaitForEndOfFrame ();

		if (this.ProficienciesMenu.IsVisible)
			dfGUIManager.SetFocus(ProficienciesMenu.proficiencyItem.zippersContainer);
	}

	public override void Update()
	{
		if (!ProficienciesMenu.IsVisible)
			return;

		if (InputManager.InputType == InputType.Pad)
		{
			if (Singleton<InputManager>.instance.padController.isPressed(PadController.ControllerButtons.BUTX))
			{
				ProficienciesMenu.Reset();
			}
		}
	}
}
