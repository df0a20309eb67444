/*
 * Runs the play menu and the matchmaking search started from the PvP, co-op and offline submenus.
 * EnterMatchmaking locks the menu, disables the submenus' play buttons and subscribes to
 * QuickGameClient, NetworkManager and SessionHelper events. ExitMatchmaking reverses all of that
 * and can also cancel the request; it is reached from errors, popups, room connection and
 * destruction. The server callbacks act only while the header is in matchmaking mode: they show
 * popups, offer a fallback mode after a long wait, or store a found room and join it.
 */
using System;
using System.Collections.Generic;
using Assets;
using Assets._Debug;
using Assets._Manager;
using Assets._Network;
using Assets.maps;
using Galmetec.ServerEngine.Client.Communication;
using MatchmakingClient;
using QuickgameData;
using _GUI._Daikon.Core;
using _GUI._Daikon.Popup;
using UnityEngine;

namespace _GUI._Daikon.Menu.Play
{
    /// <summary>
    /// Class of UIPlayMenu. Holds all necessary play buttons.
    /// </summary>
    public class UIPlayMenu : UIMenu
    {
        /// <summary>
        /// Set in Awake and cleared in OnDestroy, so it is null before Awake and after destruction.
        /// </summary>
        public static UIPlayMenu instance;

        public dfButton[] buttonsOnline;
        public UIMenu menuOffline;
        public dfSprite logoIcon;
        public Map selectedMap;
        public dfButton selectedMapButton;
        public List<GameObject> particles;

        /// <summary>
        /// Locking enables this panel and unlocking disables it, so it is active only between
        /// EnterMatchmaking and ExitMatchmaking.
        /// </summary>
        public dfPanel ButtonsLocker;
        public dfButton PlayButton;

        /// <summary>
        /// The mode of the current search, set by EnterMatchmaking. OnStatusUpdate chooses the
        /// fallback offer from it, and OnRoomFound reads the development flag only for PVP.
        /// </summary>
        private MatchmakingMode currentMode;
        /// <summary>
        /// Limits the long-wait popup to one showing per search; EnterMatchmaking clears it.
        /// </summary>
        private bool extendWaitPopupDisplayed;

        /// <summary>
        /// Invoked at the end of EnterMatchmaking and ExitMatchmaking, after the state and handlers
        /// have already changed.
        /// </summary>
        public Action onMatchmakingEnter;
        public Action onMatchmakingExit;

        #region Life Cycle method

        protected override void Awake()
        {
            base.Awake();
            instance = this;
        }

        protected override void Start()
        {
            base.Start();
            // The menu starts hidden, with particles off and buttons unlocked, and the XMPP
            // client's list of invited friends is cleared.
            Hide();
            DisableParticles();
            UnlockButtons();
            XmppClient.instance.ClearInvitedFriends();
        }

        private void OnDestroy()
        {
            instance = null;
            // Removes any matchmaking handlers that are still attached, since they point at this
            // destroyed menu.
            ExitMatchmaking();
        }

        public override void Show()
        {
            base.Show();
            logoIcon.Show();
            // When this menu is the last entry pushed onto the main menu's navigation, that entry
            // is popped. A missing main menu or navigation only logs an error.
            if (UIMainMenu.instance == null || UIMainMenu.instance.Navigation == null)
            {
                Debug.LogError("NUll UIMainMenu.instance || UIMainMenu.instance.Navigation");
            }
            else if (UIMainMenu.instance.Navigation.LastPushed() == this)
            {
                UIMainMenu.instance.Navigation.Pop();
            }

            // Showing the play menu always clears solo mode; offline mode also disables the online
            // buttons.
            Singleton<NetworkManager>.instance.IsSoloMode = false;
            if (NetworkManager.isOfflineMode)
            {
                DisableOnlineButtons();
            }
            EnableParticles();

            if (Control != null)
            {
                // Passes the same fixed size as both the old and the new resolution, so the
                // control runs its resolution handling without any real size change.
                Control.OnResolutionChanged(new Vector2(Control.GUIManager.FixedWidth, Control.GUIManager.FixedHeight), new Vector2(Control.GUIManager.FixedWidth, Control.GUIManager.FixedHeight));
            }
        }

        public override void Hide()
        {
            base.Hide();
            logoIcon.Hide();
            DisableParticles();
        }

        #endregion

        public void DisableOnlineButtons()
        {
            // In offline mode the offline submenu becomes the initial child and every online
            // button is disabled.
            InitialChild = menuOffline;
            Debug.Log("Disable online buttons!");
            foreach (var btn in buttonsOnline)
            {
                btn.Disable();
            }
        }

        /// <summary>
        /// Enables pvp, coop, practice run buttons
        /// </summary>
        public void EnablePlayButtons()
        {
            // This also unlocks the menu. Each submenu's play button is enabled only if that
            // submenu and its button exist.
            UnlockButtons();
            if (UIPVPMenu.instance != null && UIPVPMenu.instance.playGameButton != null)
            {
                UIPVPMenu.instance.playGameButton.Enable();
            }
            if (UICOOPMenu.instance != null && UICOOPMenu.instance.playGameButton != null)
            {
                UICOOPMenu.instance.playGameButton.Enable();
            }
            if (UIOfflinePlay.instance != null && UIOfflinePlay.instance.playGameButton != null)
            {
                UIOfflinePlay.instance.playGameButton.Enable();
            }
        }

        /// <summary>
        /// Disables pvp, coop, practice run buttons
        /// </summary>
        public void DisablePlayButtons()
        {
            if (UIPVPMenu.instance != null && UIPVPMenu.instance.playGameButton != null)
            {
                UIPVPMenu.instance.playGameButton.Disable();
            }
            if (UICOOPMenu.instance != null && UICOOPMenu.instance.playGameButton != null)
            {
                UICOOPMenu.instance.playGameButton.Disable();
            }
            if (UIOfflinePlay.instance != null && UIOfflinePlay.instance.playGameButton != null)
            {
                UIOfflinePlay.instance.playGameButton.Disable();
            }
        }

        /// <summary>
        /// After press "Play" button in pvp, coop or offline menu,
        /// lock matchmaking buttons and run searching process
        /// </summary>
        public void EnterMatchmaking(MatchmakingMode mode, bool dev = false)
        {
            // State is locked and recorded before subscribing. Each call adds the handlers again,
            // so every EnterMatchmaking needs a matching ExitMatchmaking, or the callbacks fire
            // more than once.
            LockButtons();
            currentMode = mode;
            extendWaitPopupDisplayed = false;
            DisablePlayButtons();
            // In dev mode the header keeps its type, so OnRequestReturn and OnStatusUpdate skip
            // their popups, because they act only on the matchmaking header.
            if (!dev)
            {
                UIHeader.instance.SwitchType(UIHeaderType.Matchmaking);
            }

            // Add event handlers
            if (QuickGameClient.Instance != null)
            {
                QuickGameClient.Instance.OnRequestReturn += OnRequestReturn;
                QuickGameClient.Instance.OnStatusUpdate += OnStatusUpdate;
                QuickGameClient.Instance.OnRoomFound += OnRoomFound;
            }

            if (NetworkManager.instance != null)
            {
                NetworkManager.instance.JoinRoomCallback += OnRoomConnected;
            }
            SessionHelper.OnSessionErrorAction += OnSessionErrorCallback;

            if (onMatchmakingEnter != null)
            {
                onMatchmakingEnter();
            }
        }

        /// <summary>
        /// Exit matchmaking process: reset states and remove events
        /// </summary>
        public void ExitMatchmaking()
        {
            ExitMatchmaking(false);
        }

        /// <summary>
        /// In C#, removing a handler that was never added does nothing, so this can run without an
        /// earlier EnterMatchmaking, as it does in OnDestroy. With cancelSearching set to true it
        /// also asks the server to cancel and hides the friends connecting dialog.
        /// </summary>
        public void ExitMatchmaking(bool cancelSearching)
        {
            UnlockButtons();
            if (UIHeader.instance != null)
            {
                // The status callbacks test for the header being back to Player to know the search
                // has ended.
                UIHeader.instance.SwitchType(UIHeaderType.Player);
            }

            // Cancel server request and remove event handlers
            if (QuickGameClient.Instance != null)
            {
                if (cancelSearching)
                {
                    QuickGameClient.Instance.RequestCancel();
                    UIFriendsConnectingDialog.instance.Hide();
                }
                QuickGameClient.Instance.OnRequestReturn -= OnRequestReturn;
                QuickGameClient.Instance.OnStatusUpdate -= OnStatusUpdate;
                QuickGameClient.Instance.OnRoomFound -= OnRoomFound;
            }

            if (NetworkManager.instance != null)
            {
                NetworkManager.instance.JoinRoomCallback -= OnRoomConnected;
            }
            SessionHelper.OnSessionErrorAction -= OnSessionErrorCallback;

            EnablePlayButtons();

            if (onMatchmakingExit != null)
            {
                onMatchmakingExit();
            }
        }

        private void LockButtons()
        {
            ButtonsLocker.Enable();
        }

        private void UnlockButtons()
        {
            ButtonsLocker.Disable();
        }

        #region Matchmaking processing

        /// <summary>
        /// Callback on session error
        /// </summary>
        private void OnSessionErrorCallback()
        {
            // A session error always cancels the request on the server as well as clearing the
            // local state.
            ExitMatchmaking(true);
        }

        /// <summary>
        /// Callback on server respond about our request
        /// </summary>
        /// <param name="operation"></param>
        /// <param name="code"></param>
        /// <param name="gameId"></param>
        /// <param name="serverAddress"></param>
        private void OnRequestReturn(QuickgameData.QuickgameOperationCodes operation, QuickgameData.QuickgameStatus code,
            string gameId, string serverAddress)
        {
            DebugManager.Log("[MM] RequestReturn: " + code, null, null, LogType.Log);
            // Codes are acted on only while the matchmaking header is shown. Both error codes open
            // a popup that is given ExitMatchmaking as its callback.
            if (UIHeader.instance.CurrentType == UIHeaderType.Matchmaking)
            {
                if (code ==  QuickgameData.QuickgameStatus.EAllProviderServersNotAvailable)
                {
                    UIPopup.instance.Show(UIPopup.PopupType.NO_AVAILABLE_SERVERS, null, ExitMatchmaking, false);
                }

                if(code == QuickgameData.QuickgameStatus.ECheckAccountRequestingError)
                {
                    UIPopup.instance.Show(UIPopup.PopupType.CANT_CONNECT, null, ExitMatchmaking, false);
                }
            }
        }

        /// <summary>
        /// Callback on searching match status update
        /// </summary>
        /// <param name="code"></param>
        /// <param name="waitTimeInSeconds"></param>
        private void OnStatusUpdate(QuickgameData.QuickgameStatus code, int waitTimeInSeconds)
        {
            // For this code the number is logged as a queue place; for any other code it is logged
            // as a wait time.
            if (code == QuickgameStatus.EAllProviderServersNotAvailable)
            {
                DebugManager.Log("[MM] Status Update: " + code + ", queue place: " + waitTimeInSeconds, null, null, LogType.Log);
            }
            else
            {
                DebugManager.Log("[MM] Status Update: " + code + ", waitTime: " + waitTimeInSeconds, null, null, LogType.Log);
            }
            if (UIHeader.instance.CurrentType == UIHeaderType.Matchmaking)
            {
                if (code == QuickgameData.QuickgameStatus.ECheckAccountRequestingError)
                {
                    UIPopup.instance.Show(UIPopup.PopupType.DISCONNECTED, null, ExitMatchmaking, false);
                }
                else if (code == QuickgameData.QuickgameStatus.OperationCanceled)
                {
                    // A canceled operation is handled here only when friends are in the party:
                    // matchmaking exits first, then the canceled popup appears and the party is
                    // reset.
                    if (MatchmakingWithFriends.Instance != null && MatchmakingWithFriends.Instance.HasFriendsInParty)
                    {
                        ExitMatchmaking();
                        UIPopup.instance.Show(UIPopup.PopupType.PARTY_CANCELED);
                        MatchmakingWithFriends.Instance.ResetAll(true);
                    }
                }

                // A negative wait time while waiting triggers a one-time offer: a PVP search is
                // offered co-op, a co-op search is offered solo, and other modes get nothing.
                // Example: mode COOP, code Waiting, wait time -1 shows the solo popup; a second
                // such update does nothing until the next EnterMatchmaking.
                if (code == QuickgameStatus.Waiting && waitTimeInSeconds < 0 && !extendWaitPopupDisplayed)
                {
                    extendWaitPopupDisplayed = true;
                    switch (currentMode)
                    {
                        case MatchmakingMode.PVP:
                            UIPopup.instance.Hide();
                            // The first handler switches to the other mode; the second does
                            // nothing, so the search continues.
                            UIDialog.OnButtonClick[] buttons = new UIDialog.OnButtonClick[] { OnRunCOOP, OnSearchMore };
                            UIPopup.instance.Show(UIPopup.PopupType.DO_YOU_WANT_TO_PLAY_COOP, buttons, false);
                            break;
                        case MatchmakingMode.COOP:
                            UIPopup.instance.Hide();
                            buttons = new UIDialog.OnButtonClick[] { OnRunSolo, OnSearchMore };
                            UIPopup.instance.Show(UIPopup.PopupType.DO_YOU_WANT_TO_PLAY_SOLO, buttons, false);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Switch to coop menu
        /// </summary>
        private void OnRunCOOP()
        {
            // Exits first so that this search's handlers are removed and the play buttons are
            // enabled again before the co-op menu's play button is clicked.
            ExitMatchmaking();
            UICOOPMenu menu = (UICOOPMenu)UIMenuManager.GoToMenu(UIMenuType.COOPMenu);
            menu.playGameButton.DoClick();
        }

        /// <summary>
        /// Switch to solo menu
        /// </summary>
        private void OnRunSolo()
        {
            // Uses the same order as OnRunCOOP but switches to the practice menu.
            ExitMatchmaking();
            UIOfflinePlay menu = (UIOfflinePlay)UIMenuManager.GoToMenu(UIMenuType.PracticeMenu);
            menu.playGameButton.DoClick();
        }

        /// <summary>
        /// Dummy function
        /// </summary>
        private void OnSearchMore()
        {
            
        }

        /// <summary>
        /// Callback when server found a match for us
        /// </summary>
        /// <param name="code"></param>
        /// <param name="room"></param>
        private void OnRoomFound(QuickgameStatus code, RoomData room)
        {
            DebugManager.Log("[MM] RoomFound: " + code, null, null, LogType.Log);
            if (code == QuickgameData.QuickgameStatus.OK)
            {
                // A room that lists this user more than once is rejected before any state changes.
                if (IsConflictID(room, ServiceManager.User.UserId))
                {
                    UIPopup.instance.Show(UIPopup.PopupType.ID_CONFLICT, null, ExitMatchmaking, false);
                    return;
                }

                DebugManager.Log("Joining " + currentMode + " match: " + room.Name + ", map:  " + room.Map, null, null, LogType.Log);

                // Stores the room for the lobby and moves to the connecting state before joining.
                // The handlers stay attached until OnRoomConnected exits matchmaking.
                RoomLobbyLogic.RoomData = room;
                GameStateManager.GoToState(GameStateType.ConnectingRoom);

                bool dev = false;
                // The development flag comes only from the PvP menu; other modes join with false.
                if (currentMode == MatchmakingMode.PVP)
                {
                    dev = UIPVPMenu.instance.Development;
                }
                NetworkManager.instance.JoinHeadlessRoom(room, dev);
            }
            else
            {
                // Any status other than OK is reported as no available servers.
                UIPopup.instance.Show(UIPopup.PopupType.NO_AVAILABLE_SERVERS, null, ExitMatchmaking, false);
            }
        }

        /// <summary>
        /// Check if the same users join the game (possible by mistake server side)
        /// </summary>
        private bool IsConflictID(RoomData room, int userDbid)
        {
            // Counts how often the id appears across both teams, so two entries in one team also
            // count. Example: FirstTeam {5, 7} and SecondTeam {5} with user 5 give count 2 and
            // return true; a single entry gives 1 and returns false.
            int count = 0;
            for (int i = 0; i < room.FirstTeam.Length; i ++)
            {
                if (room.FirstTeam[i] == userDbid)
                {
                    count++;
                }
            }
            for (int i = 0; i < room.SecondTeam.Length; i++)
            {
                if (room.SecondTeam[i] == userDbid)
                {
                    count++;
                }
            }

            if (count > 1)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// When player successfully join to game server, navigate him to the game lobby
        /// </summary>
        public void OnRoomConnected(object oSender, EventArgs oEventArgs)
        {
            // Joining succeeded, so the search state and handlers are removed and the buttons
            // unlocked.
            ExitMatchmaking();
        }

        #endregion

        #region Particles controller

        private void EnableParticles()
        {
            // Particles are on while the menu is shown and off while it is hidden; Show and Hide
            // call these two methods.
            foreach (var particle in particles)
            {
                particle.SetActive(true);
            }
        }

        private void DisableParticles()
        {
            foreach (var particle in particles)
            {
                particle.SetActive(false);
            }
        }

        #endregion
    }
}
