/*
 * Links the room lobby's champion cards left/right in a ring each time the section shows, then
 * makes the last card the scroll list's selected child and re-initializes the list. At end of
 * frame it picks the ready or start button for the second section and selects the chosen card.
 */
using UnityEngine;
using System.Collections;
using _GUI._Daikon.Core;
using _GUI._Daikon.Menu.RoomLobby;
using Galmetec.ServerEngine.Client.Model.Room;


public class UIRoomLobbySectionNavigation : UISectionNavigation
{
	private UIRoomLobby roomLobbyMenu;

    protected override void Initialize ()
    {
        base.Initialize();
        // Menu is cast to UIRoomLobby, and a menu of another type throws InvalidCastException
        // here.
        roomLobbyMenu = (UIRoomLobby)Menu;
    }

	protected override void ShowSection ()
	{
		base.ShowSection ();

		// With no cards, nothing is linked and no coroutine starts.
		if(roomLobbyMenu.ChampionCards.Count == 0) return;

		//Set neighbours
		var firstHero = roomLobbyMenu.ChampionCards[0].GetComponent<UISectionControl> ();
		var lastHero = roomLobbyMenu.ChampionCards [roomLobbyMenu.ChampionCards.Count - 1].GetComponent<UISectionControl> ();
		for (int i = 0; i < roomLobbyMenu.ChampionCards.Count; i++)
		{
			var mySection = roomLobbyMenu.ChampionCards[i].gameObject.GetComponent<UISectionControl>();
			if(i > 0)
			{
				mySection.SelectOnLeft = roomLobbyMenu.ChampionCards[i - 1].GetComponent<dfControl>(); 
			}
			if(i < roomLobbyMenu.ChampionCards.Count - 1)
			{
				mySection.SelectOnRight = roomLobbyMenu.ChampionCards[i + 1].GetComponent<dfControl>();
			}
		}

		// Closes the ring, so Left from the first card goes to the last and Right from the last
		// goes to the first.
		firstHero.GetComponent<UISectionControl>().SelectOnLeft = lastHero.Control;
		lastHero.GetComponent<UISectionControl>().SelectOnRight = firstHero.Control;

		roomLobbyMenu.ChampionCardsScrollList.GetComponent<UISection>().selectedChild = lastHero;
		roomLobbyMenu.ChampionCardsScrollList.GetComponent<UISection>().Initialize();

		StartCoroutine (SelectFirstHero ());
	}

	IEnumerator SelectFirstHero ()
	{
		yield return new WaitForEndOfFrame ();

        if (roomLobbyMenu.readyButton.IsVisible)
            sections[1].selectedChild = roomLobbyMenu.readyButton.GetComponent<UISectionControl>();

        // Checked after the ready button, so when both are visible the start button is selected.
        if (roomLobbyMenu.startButton.IsVisible)
            sections[1].selectedChild = roomLobbyMenu.startButton.GetComponent<UISectionControl>();

		roomLobbyMenu.ChampionCardsScrollList.GetComponent<UISection>().selectedChild.Select();
	}
}
