/*
 * Runs the PVP play screen: a map list built by UIMapManager, a Play button, and a Spectate
 * button. Play either starts a party game with friends or requests a quick-game room. As in the
 * solo screen, the selected map and button are stored on the parent UIPlayMenu and updated from
 * the roller's MapChanged while the menu is shown. The testroom and nobots console commands change
 * lobby and debug options, and testroom also joins a headless room on the current selection. Play
 * is disabled while UIPlayMenu reports matchmaking in progress.
 */
using System.Linq;

using _GUI._Daikon.Core;
using Assets._Debug;
using Assets._Manager;
using Assets._Network.Actions;


using _GUI._Daikon.Popup;


using Assets.maps;
using MatchmakingClient;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace _GUI._Daikon.Menu.Play
{
    public class UIPVPMenu : UIMenu
    {
        /// <summary>
        /// Set in Awake and cleared in OnDestroy. The static TestRoom command reaches the selection
        /// through it.
        /// </summary>
        public static UIPVPMenu instance;

        public dfControl ContainerForResizeEvent;

        public dfButton playGameButton;
        public dfButton spectateGameButton;

      
        public dfControl DevButtonControl;

        public dfControl SpectateButtonControl;

        public List<string> AvailableMaps;

        public UIMapManager MapsContainer;

        bool extendWaitPopupDisplayed = false;

        public static string mapName = "Arena CP";


        public dfControl optionsContainer;
        private UIPlayMenuOptionButton[] optionButtons;

        #region Organizers

        /// <summary>
        /// Both properties require Parent to be a UIPlayMenu, where the selection is stored.
        /// </summary>
        dfButton selectedMapButton {
            get { return ((UIPlayMenu)this.Parent).selectedMapButton; }
            set { ((UIPlayMenu)this.Parent).selectedMapButton = value; }
        }
        Map selectedMap {
            get { return ((UIPlayMenu)this.Parent).selectedMap; }
            set { ((UIPlayMenu)this.Parent).selectedMap = value; }
        }

        #endregion


        #region Native Callback Methods

        protected override void Awake()
        {
            base.Awake();

            instance = this;
            optionButtons = optionsContainer.GetComponentsInChildren<UIPlayMenuOptionButton>(true);
        }
        protected override void Start()
        {
            base.Start();
            OnAspectRatioChange();
            Hide();

            ContainerForResizeEvent.SizeChanged += new PropertyChangedEventHandler<Vector2>(OnSizeChange);

            // Registered in Start, so these commands exist only once this menu has started.
            DebugConsole.RegisterCommand("testroom", TestRoom, new string[] { });

            DebugConsole.RegisterCommand("nobots", NoBots, new string[] { });
            UIPlayMenu.instance.onMatchmakingEnter += DisableStartGame;
            UIPlayMenu.instance.onMatchmakingExit += EnableStartGame;
        }

        private void EnableStartGame() {
            playGameButton.Enable();
        }

        private void DisableStartGame() {
            playGameButton.Disable();
        }

        private static object NoBots(string[] args)
        {
            // Turns bot filling off both in Lobby and in the debug options.
            Lobby.addBots = false;
            DebugManager.options[DebugOption.bots] = false;
            return "nobots";
        }

        private static object TestRoom(string[] args)
        {
            // Only the second argument is checked for nobots, ignoring case.
            if (args.Length > 1 && Utilities.Contains(args[1], "nobots", System.StringComparison.OrdinalIgnoreCase))
                Lobby.addBots = false;

            DebugManager.options[DebugOption.testroom] = true;

            GameStateManager.GoToState(GameStateType.ConnectingRoom);

            // Uses the map selected in this menu; instance and its selectedMap must be set, or
            // this throws.
            QuickgameData.RoomData room = new QuickgameData.RoomData
            {
                Name = "TestRoom",
                Map = instance.selectedMap.mapSceneName
            };

            NetworkManager.instance.JoinHeadlessRoom(room, true);

            return "testroom";
        }
        /// <summary>
        /// Makes OnPlay call RequestDevRoom instead of RequestRoom, and is also passed to
        /// EnterMatchmaking.
        /// </summary>
        public bool Development {
            get;
            set;
        }
        #endregion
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


            ContainerForResizeEvent.SizeChanged -= new PropertyChangedEventHandler<Vector2>(OnSizeChange);
            if (UIPlayMenu.instance != null) {
                UIPlayMenu.instance.onMatchmakingEnter -= DisableStartGame;
                UIPlayMenu.instance.onMatchmakingExit -= EnableStartGame;
            }
        }


        public void ChangeSelectedMap(UIPlayMenuMapButton mapButton)
        {

            // The previous map button is deselected before the new one is stored, so only one
            // button shows as selected.
            if (selectedMapButton != null) {
                this.selectedMapButton.GetComponentInChildren<UIPlayMenuMapButton>().Deselect();
            }

            selectedMapButton = mapButton.GetComponentInChildren<dfButton>();
            selectedMap = mapButton.MapObject;
        }



        private void OnPlay(dfControl dfControl, dfMouseEventArgs mouseevent) {

            LockScrollList();

            // With friends in the party, the game goes through XmppClient. If the party cannot
            // invite or be invited yet, a dialog asks the player to wait and nothing is requested.
            if (PersistentSingleton<XmppClient>.instance.HasFriendsInPartyLocal) {
                if (!PersistentSingleton<XmppClient>.instance.matchmakingWithFriends.CanInviteOrBeInvited) {
                    UIDialog.instance.Show(LanguageManager.GetLocalizedString(LocalizationKey.MUST_WAIT_BEFORE_NEW_GAME), UIDialog.DialogType.OK, true);
                    return;
                }
                PersistentSingleton<XmppClient>.instance.InitializeGameWithFriends(selectedMap.mapSceneName,MatchmakingMode.PVP);
            } else {
                DebugManager.LogCommand(this);
                DebugManager.Log("Requesting QuickGame map:  " + selectedMap.mapSceneName);
                PersistentSingleton<ServiceManager>.instance.CheckSession();

                var playerData = PlayerManager.GetPlayerData();
                // Matchmaking is entered before the room request is sent.
                UIPlayMenu.instance.EnterMatchmaking(MatchmakingMode.PVP, Development);
                // Both requests send the same player data, scene name and PVP tag.
                if (!Development) {
                    QuickGameClient.Instance.RequestRoom(playerData, selectedMap.mapSceneName, QuickgameData.RoomTag.PVP);
                } else {
                    QuickGameClient.Instance.RequestDevRoom(playerData, selectedMap.mapSceneName, QuickgameData.RoomTag.PVP);
                }
            }
        }

        private void LockScrollList()
        {
            MapsContainer.mapRoller.Lock();
        }



        public override void Show()
        {
            if (IsVisible)
                return;
            base.Show();

            // The dev button shows on every stage except production.
            if (UpdateManager.instance.Stage != Stage.PRODUCTION)
            {
                DevButtonControl.IsVisible = true;
            }
            else
            {
                DevButtonControl.IsVisible = false;
            }

            // The IsVisible guard above keeps this from subscribing twice; Hide removes the
            // subscription.
            MapsContainer.mapRoller.MapChanged += ChangeSelectedMap;

            SelectFirstMap();
        }

        public override void Hide()
        {
            base.Hide();
            foreach (var btn in optionButtons)
            {
                btn.Unfocus();
            }

            // The null checks let Hide run from Start before the roller has been found.
            if (MapsContainer != null && MapsContainer.mapRoller != null) {
                MapsContainer.mapRoller.MapChanged -= ChangeSelectedMap;
            }
        }


        private void OnSpectate(dfControl dfControl, dfMouseEventArgs mouseevent)
        {
			// Spectating goes straight to NetworkManager and uses no map selection.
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
