/*
 * Main out-of-game menu that starts hidden. Each Show refreshes the shared header into player mode
 * and asks the network manager to reconnect. It sends the game to the ConnectingDB state when
 * neither a user nor a profile is loaded. It may also open the social login prompt at account
 * level 2.
 */
using Assets._GUI;
using Assets._GUI._Daikon.Menu.Profile;
using UnityEngine;
using Daikon.DaikonUI;
using Daikon.DaikonUnitySystemWrapper;
using _GUI._Daikon.Popup;

namespace _GUI._Daikon.Menu
{
    public class UIMainMenu : _GUI._Daikon.Core.UIMenu
    {
        public static UIMainMenu instance;

        public _GUI._Daikon.Menu.UIHeader Header;
        public _GUI._Daikon.Menu.UIMenuNavigation Navigation;

        public bool RefreshItemsOnShow;

        ///-------------------------------------------------------------------------
        protected override void Awake()
        {
            base.Awake();

            instance = this;
        }

        ///-------------------------------------------------------------------------
        protected override void Start()
        {
            base.Start();

            Hide();
        }

        ///-------------------------------------------------------------------------
        void OnDestroy()
        {
            instance = null;
        }

        ///-------------------------------------------------------------------------
        public override void Show()
        {
            base.Show();

            if (ServiceManager.User == null
                && ServiceManager.OutGameUserProfile == null)
            {
                // The state change is requested, but Show still continues, so the header and
                // navigation are refreshed either way.
                GameStateManager.GoToState(GameStateType.ConnectingDB, false);
            }

            Header.Init();
            Header.SwitchType(UIHeaderType.Player);

            // Forces a reconnect if he got kicked
            Singleton<NetworkManager>.instance.TryReconnect();

            // Navigation history is kept only when returning from the room lobby to the play menu;
            // any other entry starts with an empty back stack.
            if (!RoomLobby.UIRoomLobbyNavigation.BackToPlayMenu)
                Navigation.Clear();

            // The social login prompt appears only for a level-2 account that is not logged in
            // socially and has not chosen social login. The ShowPopupLevelUp flag must also still
            // allow it.
            if (ServiceManager.OutGameUserProfile != null
                 && ServiceManager.OutGameUserProfile.AccountLevel == 2
               && !SocialManager.instance.IsLoggedIn
               && !PlayerAccount.UseSocial
               && PlayerAccount.ShowPopupLevelUp)
            {
                SocialManager.instance.ShowOnLevelUpLoginPopup();
            }
        }
    }
}
