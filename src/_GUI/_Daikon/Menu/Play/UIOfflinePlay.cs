/*
 * Runs the solo play screen: a map list, bot difficulty options, and a Play button that starts a
 * solo match. The chosen map and its button are stored on the parent UIPlayMenu, so every menu
 * that uses the same properties shares one selection. Show rebuilds the map list through
 * UIMapManager and subscribes ChangeSelectedMap to the roller's MapChanged event; Hide
 * unsubscribes it. Play and the playbossmode and playdesert console commands all go through
 * OnCreate. OnCreate hands the map to GUIManager and moves to the room lobby.
 */
using _GUI._Daikon.Core;
using Assets._Debug;
using Assets._Manager;
using Assets.maps;
using Assets.Uma;
using System.Collections.Generic;
using UnityEngine;

namespace _GUI._Daikon.Menu.Play
{
    public class UIOfflinePlay : UIMenu
    {
        /// <summary>
        /// Set in Awake and cleared in OnDestroy.
        /// </summary>
        public static UIOfflinePlay instance;

        public dfControl ContainerForResizeEvent;



        public dfButton playGameButton;


        public dfControl DevButtonControl;

        public dfControl SpectateButtonControl;

        /// <summary>
        /// Map names passed to UIMapManager.RefreshMaps. CheckRandomMap also draws from this list.
        /// </summary>
        public List<string> AvailableMaps;

        public UIMapManager MapsContainer;



        public string mapName = "Arena CP";


        public dfControl optionsContainer;
        private UIPlayMenuOptionButton[] optionButtons;

        #region Organizers

        /// <summary>
        /// Both properties require Parent to be a UIPlayMenu; any other parent makes the cast
        /// throw.
        /// </summary>
        dfButton selectedMapButton
        {
            get { return ((UIPlayMenu)this.Parent).selectedMapButton; }
            set { ((UIPlayMenu)this.Parent).selectedMapButton = value; }
        }
        Map selectedMap
        {
            get { return ((UIPlayMenu)this.Parent).selectedMap; }
            set { ((UIPlayMenu)this.Parent).selectedMap = value; }
        }
       

        #endregion


        #region Native Callback Methods

        protected override void Awake()
        {
            base.Awake();

            instance = this;
            // Passing true includes inactive children, so option buttons that are hidden at wake
            // time are still unfocused on Hide.
            optionButtons = optionsContainer.GetComponentsInChildren<UIPlayMenuOptionButton>(true);
        }
        protected override void Start()
        {
            base.Start();
            // Easy is applied at start whatever the checkbox state, so bot difficulty has a
            // defined value before any checkbox fires.
            SetEasyBotsDifficulty();
            OnAspectRatioChange();
            // Starts hidden; Show must be called before map changes are received.
            Hide();

            ContainerForResizeEvent.SizeChanged += new PropertyChangedEventHandler<Vector2>(OnSizeChange);
            // Entering matchmaking disables Play, and leaving it enables Play again.
            UIPlayMenu.instance.onMatchmakingEnter += DisableStartGame;
            UIPlayMenu.instance.onMatchmakingExit += EnableStartGame;
        }

        #endregion

        public override void Show()
        {
            // Guards against a second Show, which would add ChangeSelectedMap to MapChanged twice.
            if (IsVisible)
                return;
            base.Show();

            // The dev and spectate controls are always hidden on this screen.
            DevButtonControl.IsVisible = false;

            DevButtonControl.Unfocus();

            SpectateButtonControl.IsVisible = false;

            MapsContainer.mapRoller.MapChanged += ChangeSelectedMap;

            SelectFirstMap();
        }

        private void EnableStartGame() {
            playGameButton.Enable();
        }

        private void DisableStartGame() {
            playGameButton.Disable();
        }

        public override void Hide()
        {
            base.Hide();
            foreach (var btn in optionButtons)
            {
                btn.Unfocus();
            }

            // The null checks let Hide run from Start even if UIMapManager's Start has not yet set
            // mapRoller.
            if (MapsContainer != null && MapsContainer.mapRoller != null) {
                MapsContainer.mapRoller.MapChanged -= ChangeSelectedMap;
            }
        }

        public override void Initialize()
        {
            base.Initialize();

            playGameButton.Click += OnCreate;

            // These commands are unregistered in OnDestroy.
            DebugConsole.RegisterCommand("playbossmode", PlayBossMode);
            DebugConsole.RegisterCommand("playtutorial", PlayTutorial);
            DebugConsole.RegisterCommand("playdesert", PlayDesert);
        }

        /// <summary>
        /// Only rebuilds the map list from AvailableMaps.
        /// </summary>
        private void SelectFirstMap()
        {
            MapsContainer.RefreshMaps(AvailableMaps);
        }

        private void OnDestroy()
        {
            instance = null;

            DebugConsole.UnRegisterCommand("playdesert");
            DebugConsole.UnRegisterCommand("playtutorial");
            DebugConsole.UnRegisterCommand("playbossmode");

            // A new delegate built from the same method still removes the earlier subscription,
            // because delegate removal compares target and method.
            ContainerForResizeEvent.SizeChanged -= new PropertyChangedEventHandler<Vector2>(OnSizeChange);
            if (UIPlayMenu.instance != null) {
                UIPlayMenu.instance.onMatchmakingEnter -= DisableStartGame;
                UIPlayMenu.instance.onMatchmakingExit -= EnableStartGame;
            }
        }

        /// <summary>
        /// Called from the roller's MapChanged while the menu is shown. It stores the dfButton
        /// under the map button, and that button's Map, on the parent menu.
        /// </summary>
        public void ChangeSelectedMap(UIPlayMenuMapButton mapButton)
        {
            selectedMapButton = mapButton.GetComponentInChildren<dfButton>();
            selectedMap = mapButton.MapObject;
        }


        public void OnCreate(dfControl control, dfMouseEventArgs args)
        {
            // Runs first, so the map drawn for a random choice is the one that reaches the log and
            // GUIManager.
            CheckRandomMap();
            LockScrollList();
            NetworkManager.instance.IsSoloMode = true;
            PersistentSingleton<ServiceManager>.instance.CheckSession();

            Debug.Log("Creating Solo Match: " + selectedMap.mapName);
            // selectedMap must be set by this point; the log line above already dereferences it.
            PersistentSingleton<GUIManager>.instance.SelectedMap = selectedMap.mapSceneName;
            PersistentSingleton<GUIManager>.instance.SelectedMapType = selectedMap.mapType;
            PersistentSingleton<GUIManager>.instance.SelectedDraftType = DraftType.AllPick;

            GameStateManager.GoToState(GameStateType.RoomLobby);
        }

        private void LockScrollList()
        {
            MapsContainer.mapRoller.Lock();
        }

        private void CheckRandomMap()
        {
            if (selectedMap.mapName == "Random")
            {
                // The int overload of Random.Range excludes its upper bound, so the pick comes
                // from index 1 to Count - 1 and never from the first entry. With five names it is
                // one of indexes 1 to 4.
                selectedMap = MapManager.instance.GetMap(AvailableMaps[Random.Range(1, AvailableMaps.Count)]);
            }
        }

        #region Debug Commands and Event Handlers

        object PlayBossMode(string[] args)
        {
            // Takes the first map whose gameMode is BossMode. If none is found, the current
            // selection is kept.
            foreach (var map in MapManager.instance.maps)
                if (map.gameMode == GameMode.BossMode)
                {
                    selectedMap = map;
                    break;
                }

            // OnCreate does not use its click arguments, so nulls are passed.
            OnCreate(null, null);

            return "Run " + selectedMap.mapName;
        }

        object PlayTutorial(string[] args)
        {
            UITutorial.instance.PlayTutorial();
            // Reports the map that GUIManager holds after the tutorial call.
            return "Run " + PersistentSingleton<GUIManager>.instance.SelectedMap;
        }

        object PlayDesert(string[] args) {
            selectedMap = MapManager.instance.GetMap("Arena Desert");
            OnCreate(null, null);
            return "Run " + selectedMap.mapName;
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
        #endregion

        #region Bots Difficulty callbacks
        public void SetBotsDifficulty(BotManager.BotsDifficulty botsDifficulty)
        {
            BotManager.instance.SetBotsDifficulty(botsDifficulty);
        }

        /// <summary>
        /// Acts only when the box becomes checked; unchecking leaves the difficulty unchanged.
        /// control must be a dfCheckbox, because the as cast yields null otherwise.
        /// </summary>
        public void OnEasyBotsCheckChanged(dfControl control, bool value)
        {
            if ((control as dfCheckbox).IsChecked)
            {
                SetEasyBotsDifficulty();
            }
        }

        public void OnMediumBotsCheckChanged(dfControl control, bool value)
        {
            if ((control as dfCheckbox).IsChecked)
            {
                SetMediumBotsDifficulty();
            }
        }

        public void OnHardBotsCheckChanged(dfControl control, bool value)
        {
            if ((control as dfCheckbox).IsChecked)
            {
                SetHardBotsDifficulty();
            }
        }

        public void SetEasyBotsDifficulty()
        {
            SetBotsDifficulty(BotManager.BotsDifficulty.Easy);
        }

        public void SetMediumBotsDifficulty()
        {
            SetBotsDifficulty(BotManager.BotsDifficulty.Medium);
        }

        public void SetHardBotsDifficulty()
        {
            SetBotsDifficulty(BotManager.BotsDifficulty.Hard);
        }
        #endregion

    }

}
