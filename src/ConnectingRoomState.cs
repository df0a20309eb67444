/*
 * Sends the player from a join request to either the room lobby or an error dialog, with a
 * "connecting" popup on screen while it waits. EnterLogic resets the local player to custom-room
 * defaults. The GUI setup shows the popup and listens for join failures and disconnects. The logic
 * setup listens for the join result. OnRoomConnected then moves to RoomLobby, or, when
 * reconnecting, to LoadingGame once the room's starting players are known. Every error dialog has
 * one button, which leads back to LoadingMenu through OnNetworkErrorOK.
 */
using UnityEngine;
using System.Collections;

using Assets._Client;
using Assets._Manager;
using Assets._Network;
using Assets._Network.Codes;
using Assets._Network.Delegates;
using Assets._Network.Photon.LoadbalancingApi;

using _GUI._Daikon.Popup;
using _GUI._Daikon.Core;
using _GUI._Daikon.Popup;
using _GUI._Daikon.Menu.Play;
using _GUI._Daikon.Menu.RoomLobby;

public class ConnectingRoomState :  GameState
{
    public ConnectingRoomState ()
    {
    }

    public override void EnterLogic ()
    {
        base.EnterLogic ();

        // Init player account for custom room
        IPlayer player = NetworkManager.instance.LocalPlayer;
        // The name and mutagens are cleared, and slot, team and level are set to the
        // RoomLobbyLogic defaults, so nothing from an earlier room carries over into this one.
        player.CharacterName = string.Empty;
        player.SlotNumber = RoomLobbyLogic.GetDefaultSlot(true);
        player.Team = RoomLobbyLogic.GetDefaultTeam(true);
        player.Mutagens = string.Empty;
        player.Level = RoomLobbyLogic.GetDefaultLevel(true);
    }

    public override void ExitLogic ()
    {
        base.ExitLogic ();
    }

    public override void EnterGUI ()
    {
        base.EnterGUI ();

        // Resets the selected hero to an empty entity name, so the room lobby starts with no hero
        // chosen.
        PersistentSingleton<GUIManager>.instance.SelectedHero = new HeroInitValues() { entityName = string.Empty };

        UIPopup.instance.Show (UIPopup.PopupType.CONNECTING_ROOM);
        // The join-failure handler is attached only when a Photon instance exists, and ExitGUI
        // detaches it under the same check, so each attach has a matching detach.
        if(NetworkManager.instance.photonInstance != null)
        {
            NetworkManager.instance.photonInstance.onJoinToRoomFailed += OnJoinToRoomFailed;
        }
    }

    public override void ExitGUI ()
    {
        base.ExitGUI ();

        UIPopup.instance.Hide ();

        if(NetworkManager.instance.photonInstance != null)
        {
            NetworkManager.instance.photonInstance.onJoinToRoomFailed -= OnJoinToRoomFailed;
        }
    }

    protected override void RegisterLogicEvents ()
    {
        NetworkManager.instance.JoinRoomCallback += OnRoomConnected;
    }

    protected override void UnregisterLogicEvents ()
    {
        NetworkManager.instance.JoinRoomCallback	-= OnRoomConnected;
    }

    protected override void RegisterGUIEvents ()
    {
        NetworkManager.instance.DisconnectCallback 	+= OnDisconnect;
    }

    protected override void UnregisterGUIEvents ()
    {
        // NetworkManager may already be destroyed during teardown, so the unsubscribe is skipped
        // in that case rather than touching a missing object.
        if (NetworkManager.instance) {
            NetworkManager.instance.DisconnectCallback 	-= OnDisconnect;
        }
    }

    /// <summary>
    /// In case connection with the room is lost we show a popup explaining the cause
    /// </summary>
    public void OnDisconnect (Errors cause)
    {
        // In offline mode a disconnect shows no dialog at all.
        if (NetworkManager.isOfflineMode)
            return;

        UIDialog.OnButtonClick[] delegates;

        switch (cause)
        {
        case Errors.RoomFull:
            delegates = new UIDialog.OnButtonClick[] {
                OnNetworkErrorOK,
            };
            UIPopup.instance.Show (UIPopup.PopupType.ROOM_FULL, delegates);
            break;
        case Errors.RoomNameTaken:
            delegates = new UIDialog.OnButtonClick[] {
                OnNetworkErrorOK,
            };
            UIPopup.instance.Show (UIPopup.PopupType.ROOM_ALREADY_EXISTS, delegates);
            break;
        case Errors.NoHeadlessRooms:
            delegates = new UIDialog.OnButtonClick[] {
                OnNetworkErrorOK,
            };
            UIPopup.instance.Show (UIPopup.PopupType.NO_AVAILABLE_SERVERS, delegates);
            break;
        // A room that no longer exists also drops the stored reconnect data, so no later reconnect
        // is attempted to it.
        case Errors.RoomDoesNotExist:
            PrefsKeys.RemoveReconnectData();
            delegates = new UIDialog.OnButtonClick[] {
                OnNetworkErrorOK,
            };
            UIPopup.instance.Show (UIPopup.PopupType.GAME_ENDED, delegates);
            break;
        // Any other cause, including the NetworkError raised from this class itself, shows the
        // generic "can't connect" dialog.
        default:
            delegates = new UIDialog.OnButtonClick[] {
                OnNetworkErrorOK,
            };
            UIPopup.instance.Show (UIPopup.PopupType.CANT_CONNECT, delegates);
            break;
        }
    }

    public void OnNetworkErrorOK ()
    {
        // Leaves the room first and then returns to LoadingMenu, which goes straight on to
        // MainMenu if the menu layout already exists.
        Assets.game.GameManager.instance.QuitRoom();
        GameStateManager.GoToState (GameStateType.LoadingMenu);
        // Re-enable the buttons
        UIPlayMenu.instance.EnablePlayButtons();
    }

    /// <summary>
    /// When we receive confirmation that we are connected in a room, we switch to the room lobby screen (heroes, settings...)
    /// </summary>
    public void OnRoomConnected (object oSender, System.EventArgs oEventArgs)
    {
        RoomArgs oRoomInfo = oEventArgs as RoomArgs;

        // Event args that are not RoomArgs are ignored, so the popup stays up until some other
        // event arrives.
        if (oRoomInfo != null)
        {
            // If all went well
            if (oRoomInfo.ReturnCode == (int) ErrorCode.Ok)
            {
                Room currentRoom = (oEventArgs as RoomArgs).Room;

                if (NetworkManager.instance.reconnecting)
                {
                    // When reconnecting, hiding the popup is given Reconnect, which waits for the
                    // room's players and then loads the game, skipping the lobby.
                    UIPopup.instance.Hide (Reconnect);
                }
                else
                {
                    // A fresh join to a room whose game has already started is refused: the room
                    // is left and the generic error dialog is shown.
                    if(currentRoom.IsGameRunning)
                    {
                        NetworkManager.instance.LeaveRoom();
                        OnDisconnect(Errors.NetworkError);
                        return;
                    }
                    else
                    {
                        GameStateManager.GoToState (GameStateType.RoomLobby);
                    }
                }
            }
            // The call was successful, but the server returned an error.
            else
            {
                Debug.Log ("OnRoomConnected Error: "+System.Enum.GetName(typeof(ErrorCode), oRoomInfo.ReturnCode));
                UIDialog.OnButtonClick[] delegates;

                delegates = new UIDialog.OnButtonClick[] {
                    OnNetworkErrorOK,
                };

                UIPopup.instance.Show (UIPopup.PopupType.CANT_CONNECT, delegates);
            }
        }
    }

    private void Reconnect()
    {
        StartCoroutine(Reconnect_Coroutine());
    }

    private IEnumerator Reconnect_Coroutine()
    {
        // Polls once per frame until the starting player list exists, because
        // LoadingGameState.EnterGUI passes that list straight to the loading screen.
        while(PlayerManager.instance.PlayersInRoomOnStart == null)
        {
            yield return 0;
        }

        GameStateManager.GoToState (GameStateType.LoadingGame);
    }

    private void OnJoinToRoomFailed()
    {
        // Failures matter only while the connecting or reconnecting popup is on screen. If another
        // popup has already replaced it, the failure is ignored.
        if (UIPopup.instance.CurrentPopupType == UIPopup.PopupType.CONNECTING_ROOM)
            OnDisconnect(Errors.NetworkError);
        if (UIPopup.instance.CurrentPopupType == UIPopup.PopupType.RECONNECTING_ROOM)
            OnDisconnect(Errors.NetworkError);
    }
}
