/*
 * Tutorial choice menu, kept as a singleton. Show enables the beginner button only when services
 * and the network are online, and gives pad focus to the veteran button. Either click first
 * records in prefs that the tutorial screen was shown. The tutorial path sets up a solo local
 * match and listens for game quit to switch tutorial mode off, while the other path goes straight
 * to the main menu.
 */
using _GUI._Daikon.Popup;
using Assets._Client;
using Assets._Others.Tools;
using Assets.game;
using UnityEngine;
using _GUI._Daikon.Core;

namespace _GUI._Daikon.Menu
{
    public class UITutorial : UIMenu
    {
        /// <summary>
        /// Set in Awake and cleared in OnDestroy.
        /// </summary>
        public static UITutorial instance;

        public dfButton beginnerButton;
        public dfButton veteranButton;
        
        protected override void Awake()
        {
            base.Awake();
            instance = this;
        }

        private void OnDestroy()
        {
            instance = null;
        }

        public override void Show()
        {
            base.Show();
            
            //don't allow to start beginner without online
            if (ServiceManager.ServiceCrash || NetworkManager.isOfflineMode)
                beginnerButton.Disable();
            else
                beginnerButton.Enable();
            
            // Pad focus goes to the veteran button.
            FocusTutorialButton();
        }

        /// <summary>
        /// Stores TutorialShown as 1 and saves at once, before either click handler leaves the
        /// menu.
        /// </summary>
        private void SavePrefs()
        {
            GalmetecPrefs.SetInt("TutorialShown", 1, ContainerType.Prefs);
            GalmetecPrefs.Save();
        }

        public void FocusTutorialButton()
        {
            if (InputManager.InputType == InputType.Pad)
            {
                veteranButton.Focus();
            }
        }

        public void OnTutorialClick(dfControl control, dfMouseEventArgs mouseEvent)
        {
            SavePrefs();
            PlayTutorial();
        }

        public void OnPlayClick(dfControl control, dfMouseEventArgs mouseEvent)
        {
            SavePrefs();

            GameStateManager.GoToState(GameStateType.MainMenu, false);
        }

        public void PlayTutorial()
        {
            Debug.Log("Creating Tutorial Match");
          
            int championId = 10;

            // Tutorial mode is reset and enabled, and the local player is configured, before
            // RoomLobbyLogic is initialized; map, map type and draft type are set before
            // StartLoadGame.
            TutorialManager.instance.ClearAndEnableTutorialMode();
            
            NetworkManager.instance.IsSoloMode = true;
            NetworkManager.instance.LocalPlayer.Name = ServiceManager.User.Username;
            NetworkManager.instance.LocalPlayer.Team = Team.West;
            NetworkManager.instance.LocalPlayer.SlotNumber = 1;
            NetworkManager.instance.LocalPlayer.HeroID = 10;
            NetworkManager.instance.LocalPlayer.CharacterName = PersistentSingleton<InitDataManager>.instance.Heroes[championId].entityName;

            RoomLobbyLogic.Initialize();

            PersistentSingleton<GUIManager>.instance.SelectedMap = "3x3_arena_pvp_cp_10";
            PersistentSingleton<GUIManager>.instance.SelectedMapType = MapType.Map3x3;
            PersistentSingleton<GUIManager>.instance.SelectedDraftType = DraftType.AllPick;

            RoomLobbyLogic.instance.StartLoadGame();

            // Removing before adding keeps a single subscription even if PlayTutorial runs more
            // than once.
            GameManager.instance.onGameQuit -= OnGameQuit;
            GameManager.instance.onGameQuit += OnGameQuit;
        }
        
        void OnGameQuit()
        {
            // Turns tutorial mode off and removes itself, so the handler runs once per tutorial
            // match.
            TutorialManager.instance.isTutorialModeOn = false;

            GameManager.instance.onGameQuit -= OnGameQuit;
        }

        public void ToggleQuitGame()
        {
            // Opens the quit prompt only while this menu is visible and no popup is already up;
            // the first delegate quits the application and the second entry is null.
            if (IsVisible && !UIPopup.instance.IsVisible)
            {
                UIDialog.OnButtonClick[] dialogDelegates = { OnYesClick, null };
                UIPopup.instance.Show(UIPopup.PopupType.DO_YOU_WANT_TO_QUIT, dialogDelegates, FocusTutorialButton, false, false);
            }
        }

        public void OnYesClick()
        {
            Application.Quit();
        }
    }
}
