/*
 * Runs the co-op play menu. The selected map and map button are stored on the parent UIPlayMenu,
 * so that menu and the map roller share them. Show subscribes to the roller's MapChanged and
 * refreshes the map list, and Hide removes that subscription. Pressing play locks the map roller.
 * It then either starts a game with party friends on the selected map, or enters co-op matchmaking
 * and requests a quick-game room tagged by the current bot difficulty. Matchmaking enter and exit
 * events disable and re-enable the play button. Two debug console commands can turn off bots or
 * join a test room directly.
 */
using System.Collections.Generic;
using Assets;
using Assets._Debug;
using Assets._GUI._Daikon.Menu.Play;
using Assets._Manager;
using Assets._Network;
using Assets.maps;
using Lean;
using MatchmakingClient;
using UI;
using UnityConstants;
using _GUI._Daikon.Core;
using _GUI._Daikon.Popup;
using _GUI._Daikon.Menu;
using _GUI._Daikon.Menu.Shop;
using Assets._Core.Utils.Math;
using UnityEngine;
using PlayerData = QuickgameData.PlayerData;
using RoomTag = QuickgameData.RoomTag;
using RoomData = QuickgameData.RoomData;

namespace _GUI._Daikon.Menu.Play
{
	public class UICOOPMenu : UIMenu
	{
		public static UICOOPMenu instance;
		public dfControl ContainerForResizeEvent;

		public dfButton playGameButton;
		public dfButton spectateGameButton;
		public dfControl DevButtonControl;
		public List<string> AvailableMaps;
		public UIMapManager MapsContainer;

		public static string mapName =  "Arena CP";

		private bool extendWaitPopupDisplayed;
		public dfControl optionsContainer;
		private UIPlayMenuOptionButton[] optionButtons;

		/// <summary>
		/// Reads and writes go through Parent, which must be a UIPlayMenu, or the cast throws.
		/// </summary>
		private dfButton selectedMapButton
		{
			get { return ((UIPlayMenu)Parent).selectedMapButton; }
			set { ((UIPlayMenu) Parent).selectedMapButton = value; }
		}

		private Map selectedMap
		{
			get { return ((UIPlayMenu)Parent).selectedMap; }
			set { ((UIPlayMenu) Parent).selectedMap = value; }
		}

		protected override void Awake()
		{
			base.Awake();
			instance = this;
			// Passing true also finds option buttons on inactive children, so Hide can unfocus all
			// of them.
			optionButtons = optionsContainer.GetComponentsInChildren<UIPlayMenuOptionButton>(true);
		}

		protected override void Start()
		{
			base.Start();
			OnAspectRatioChange();
			Hide();
			ContainerForResizeEvent.SizeChanged += OnSizeChange;

			// for debug
			DebugConsole.RegisterCommand("testroom", TestRoom);
			DebugConsole.RegisterCommand("nobots", NoBots);

			// Keeps the play button disabled for as long as the play menu is in matchmaking.
			UIPlayMenu.instance.onMatchmakingEnter += DisableStartGame;
			UIPlayMenu.instance.onMatchmakingExit += EnableStartGame;
		}

		private void EnableStartGame()
		{
			playGameButton.Enable();
		}

		private void DisableStartGame()
		{
			playGameButton.Disable();
		}

		private static object NoBots(params string[] args)
		{
			Assets._Network.Actions.Lobby.addBots = false;
			DebugManager.options[DebugOption.bots] = false;
			return "nobots";
		}

		/// <summary>
		/// Turns bots off if the second argument contains "nobots", ignoring case. It then marks
		/// the test-room option, switches to the connecting state, and joins a headless room on the
		/// selected map. This needs instance and its selectedMap to be set.
		/// </summary>
		private static object TestRoom(params string[] args)
		{
			if (args.Length > 1 && args[1].Contains("nobots", System.StringComparison.OrdinalIgnoreCase)) {
				Assets._Network.Actions.Lobby.addBots = false;
			}
			DebugManager.options[DebugOption.testroom] = true;
			GameStateManager.GoToState(GameStateType.ConnectingRoom);
			RoomData data = new RoomData(){
				Name = "TestRoom",
				Map = instance.selectedMap.mapSceneName
			};
			NetworkManager.instance.JoinHeadlessRoom(data);

			return "testroom";
		}

		public override void Initialize()
		{
			base.Initialize();
			playGameButton.Click += OnPlay;
			spectateGameButton.Click += OnSpectate;
		}

		private void SelectFirstMap()
		{
			MapsContainer.RefreshMaps(AvailableMaps);
		}

		protected void OnDestroy()
		{
			instance = null;

			ContainerForResizeEvent.SizeChanged -= OnSizeChange;

			if (UIPlayMenu.instance != null)
			{
				UIPlayMenu.instance.onMatchmakingEnter -= DisableStartGame;
				UIPlayMenu.instance.onMatchmakingExit -= EnableStartGame;
			}
		}

		public void ChangeSelectedMap(UIPlayMenuMapButton mapButton)
		{
			selectedMapButton = mapButton.GetComponentInChildren<dfButton>();
			selectedMap = mapButton.MapObject;
		}

		private void OnPlay(dfControl dfControl, dfMouseEventArgs mouseevent)
		{
			// The roller is locked before any check, so it also stays locked when the wait dialog
			// returns early.
			LockScrollList();

			// With party friends, only the selected map's scene name is sent. UIMiniFriendsMenu
			// instead sends every matchmaking map.
			if (XmppClient.instance.HasFriendsInPartyLocal)
			{
				if (!XmppClient.instance.matchmakingWithFriends.CanInviteOrBeInvited)
				{
					_GUI._Daikon.Popup.UIDialog.instance.Show(LanguageManager.GetLocalizedString(LocalizationKey.MUST_WAIT_BEFORE_NEW_GAME), _GUI._Daikon.Popup.UIDialog.DialogType.OK, true);
					return;
				}

				XmppClient.instance.InitializeGameWithFriends(selectedMap.mapSceneName, MatchmakingMode.COOP);
			}
			else
			{
				DebugManager.LogCommand(this);
				DebugManager.Log("Requesting QuickGame map:  " + selectedMap.mapSceneName, null, null, LogType.Log);
				// if Player's api key is expired, will be popup message
				PersistentSingleton<ServiceManager>.instance.CheckSession();
				PlayerData playerData = PlayerManager.GetPlayerData();
				UIPlayMenu.instance.EnterMatchmaking(MatchmakingMode.COOP);

                // Each difficulty maps to its own co-op bot room tag. Easy, for example, requests
                // INSTANT_COOP_BOT_EASY on the selected map.
                switch (BotManager.instance.CurrentBotsDifficulty)
                {
                    case BotManager.BotsDifficulty.Easy:
                        QuickGameClient.Instance.RequestRoom(playerData, selectedMap.mapSceneName, RoomTag.INSTANT_COOP_BOT_EASY);
                        break;
                    case BotManager.BotsDifficulty.Medium:
                        QuickGameClient.Instance.RequestRoom(playerData, selectedMap.mapSceneName, RoomTag.INSTANT_COOP_BOT_MEDIUM);
                        break;
                    case BotManager.BotsDifficulty.Hard:
                        QuickGameClient.Instance.RequestRoom(playerData, selectedMap.mapSceneName, RoomTag.INSTANT_COOP_BOT_HARD);
                        break;
                }
			}

		}

		private void LockScrollList()
		{
			MapsContainer.mapRoller.Lock();
		}

		public override void Show()
		{
			// Returning when already visible keeps MapChanged from being subscribed a second time.
			if (IsVisible)
			{
				return;
			}
			base.Show();
			if (UpdateManager.instance.Stage != Stage.PRODUCTION)
			{
				DevButtonControl.IsVisible = true;
			}
			else
			{
				DevButtonControl.IsVisible = false;
			}
			MapsContainer.mapRoller.MapChanged += ChangeSelectedMap;
			SelectFirstMap();
		}

		public override void Hide()
		{
			base.Hide();
			foreach (var optionButton in optionButtons)
			{
				optionButton.Unfocus();
			}

			// The null checks let Hide run when the container or its roller is missing.
			if (MapsContainer != null && MapsContainer.mapRoller != null)
			{
				MapsContainer.mapRoller.MapChanged -= ChangeSelectedMap;
			}
		}

		private void OnSpectate(dfControl dfControl, dfMouseEventArgs mouseevent)
		{			
			NetworkManager.instance.JoinSpectateGame();
		}


		private void OnSizeChange(dfControl dfControl, Vector2 value)
		{
			OnAspectRatioChange();
		}

		private void OnAspectRatioChange()
		{
			AdaptMenuForAspectRatio();
		}

		private void AdaptMenuForAspectRatio()
		{

		}
	}
}
