/*
 * Builds the custom-game map list from all 3x3 maps, then all 5x5 maps, and selects the first map
 * added. Selecting a map disables its button and re-enables the one selected before. The play
 * button starts a room on the selected map, with a random test name, all-pick draft and the PVP
 * draft tag.
 */
using Assets._Debug;
using Assets._Manager;
using Assets._Network;
using Assets.maps;
using _GUI._Daikon.Core;
using UnityEngine;
using RoomTag = QuickgameData.RoomTag;

namespace _GUI._Daikon.Menu.Play
{
	public class UICreateGame : UIMenu
	{
		public dfScrollPanel mapList;
		public GameObject mapListItemPrefab;
		public dfButton playGameButton;
		private dfButton selectedMapButton;
		private Map selectedMap;

		public bool AddBots { get; set; }

		public override void Initialize()
		{
			base.Initialize();
			LoadAvailableMaps();
			// Listens to MouseDown, not Click, so a room is created as soon as the button is
			// pressed.
			playGameButton.MouseDown += OnCreate;
		}

		private void LoadAvailableMaps()
		{
			mapList.Clear();

			bool setFirsMapAsdefault = true;

			foreach (Map map in MapManager.instance.GetMaps(MapType.Map3x3))
			{
				dfButton button = (dfButton)mapList.AddPrefab(mapListItemPrefab);
				UIMapScrollListItem uiMapScrollListItem = button.gameObject.GetComponent<UIMapScrollListItem>();
				uiMapScrollListItem.Init(button, map, onMapListItemClick);

				// The flag is shared by both loops, so only the very first map across both sizes
				// becomes the default.
				if (setFirsMapAsdefault)
				{
					onMapListItemClick(map, button);
					setFirsMapAsdefault = false;
				}
			}

			foreach (Map map in MapManager.instance.GetMaps(MapType.Map5x5))
			{
				dfButton button = (dfButton)mapList.AddPrefab(mapListItemPrefab);
				UIMapScrollListItem UIMapScrollListItem = button.GetComponent<UIMapScrollListItem>();
				UIMapScrollListItem.Init(button, map, onMapListItemClick);

				if (setFirsMapAsdefault)
				{
					onMapListItemClick(map, button);
					setFirsMapAsdefault = false;
				}
			}
		}

		/// <summary>
		/// The selected button stays disabled so it can't be picked again. The previous button is
		/// re-enabled before the new one is stored.
		/// </summary>
		private void onMapListItemClick(Map map, dfButton button)
		{
			if (selectedMapButton != null)
			{
				selectedMapButton.Enable();
			}

			selectedMapButton = button;
			button.Focus();
			button.Disable();
			selectedMap = map;
		}

		public void OnCreate(dfControl control, dfMouseEventArgs args)
		{
			// Unity's integer Random.Range excludes its upper bound, so names run from
			// test_room100 to test_room998, for example test_room417.
			string serverName = "test_room" + Random.Range(100, 999);
			if (selectedMap != null)
			{
				CreateGame(serverName, selectedMap, AddBots, DraftType.AllPick, RoomTag.PVPDRAFT);
			}
		}

		private void CreateGame(string serverName, Map map, bool addBots, DraftType draft, RoomTag roomTag)
		{
			Debug.Log("Creating Custom Match: " + serverName + "  " + map.mapSceneName);
			GameStateManager.GoToState(GameStateType.ConnectingRoom);
			NetworkManager.instance.CreateRoom(serverName, map, roomTag, addBots, draft);
		}
	}
}
