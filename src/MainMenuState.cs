/*
 * Runs the main menu. It copies the account identity into the network and player managers, and
 * leaves any room still joined. It then shows the match summary, the play menu, or the main menu,
 * depending on how the player arrived. The main menu is reached through a chain: a version check,
 * then any queued server messages one at a time, then the menu itself. The static instance, set in
 * Awake, lets other code open the reconnect prompt.
 */
using UnityEngine;
using Assets._Manager;
using _GUI._Daikon.Core;
using _GUI._Daikon.Menu;
using _GUI._Daikon.Menu.RoomLobby;
using _GUI._Daikon.Popup;

public class MainMenuState : GameState
{
    public static MainMenuState instance;

    public MainMenuState ()
    {
    }

    public override void EnterLogic ()
    {
        base.EnterLogic ();


        PlayerManager.instance.PlayerName = PlayerAccount.PlayerName;
        // The account the player plays with, as matchmaking and the backend know it.
        NetworkManager.instance.LocalPlayer.UserDBID = ServiceManager.User != null ? ServiceManager.User.UserId : -1;
        MemoryManager.ClearAfterLoadingMain();

        // Arriving here while still in a room is logged as an error, and the room is left so the
        // menu starts with no room joined.
        if(NetworkManager.instance.lobby != null && NetworkManager.instance.lobby.IsInRoom)
        {
            Debug.LogError("ERROR: Is in lobby when entered mainMenu!!!");
            var success = NetworkManager.instance.LeaveRoom();
            Debug.LogError("Leaving room " + (success ? "success" : "failed"));
        }

    }

    public override void ExitLogic ()
    {
        base.ExitLogic ();
    }

    public override void EnterGUI ()
    {
        base.EnterGUI ();

        if (!AudioManager.instance.IsMusicPlaying(MusicAudioEventCode.MENU_THEME))
        {
            AudioManager.instance.PlayMusic(MusicAudioEventCode.MENU_THEME);
        }

        //if we were in a room, go to matchsummary
        if (PlayerManager.CachedLocalPlayerTeam != null && PlayerManager.CachedLocalPlayerTeam.Count > 0)
        {
            ServiceManager.OutGameUserProfile.Inventory.RefreshInventory(true, true);
            ServiceManager.OutGameUserProfile.RefreshProfile(false);
            UIMenuManager.GoToMenu(UIMenuType.MatchSummary);
        }
        else if (UIRoomLobbyNavigation.BackToPlayMenu)
        {
            UIMenuManager.GoToMenu(UIMenuType.PlayMenu);
        }
        else
        {
            CheckGameVersionAndShowMessages();
        }
    }

    public void CheckGameVersionAndShowMessages()
    {
        // A server version above 3 triggers the new-version dialog once. Setting ServiceCrash
        // stops it from showing again, and the client also switches to offline mode. The dialog's
        // button carries on to ShowMessages.
        if (UpdateManager.ServerGameVersion >= 0 && UpdateManager.ServerGameVersion > 3 && !ServiceManager.ServiceCrash)
        {
            ServiceManager.ServiceCrash = true;
            NetworkManager.isOfflineMode = true;
            UIPopup.instance.Show(UIPopup.PopupType.NEW_VERSION_AVAILABLE, new UIDialog.OnButtonClick[] { ShowMessages }, false);
        }
        else
        {
            ShowMessages();
        }
    }

    private void ShowMessages()
    {
        if (UpdateManager.instance.MessagesToDisplay != null && UpdateManager.instance.MessagesToDisplay.Count > 0)
        {
            // Shows the head of the queue without removing it. MessageOK removes it only after the
            // player confirms.
            UIPopup.instance.ShowCustom(UIDialog.DialogType.OK, new UIDialog.OnButtonClick[] { MessageOK }, UpdateManager.instance.MessagesToDisplay.Peek().Text, false);
        }
        else
        {
            UIMenuManager.GoToMenu(UIMenuType.MainMenu);
        }
    }

    private void MessageOK()
    {
        // Each OK dequeues and marks one message read, then shows the next. Example: with two
        // queued messages, the first OK shows the second, and the second OK opens the main menu.
        UpdateManager.UpdateMessage message = UpdateManager.instance.MessagesToDisplay.Dequeue();

        PrefsKeys.MarkMessageRead(message.ID);
        ShowMessages();
    }

    public override void ExitGUI ()
    {
        base.ExitGUI ();
    }

    protected override void RegisterLogicEvents ()
    {

    }

    protected override void UnregisterLogicEvents ()
    {

    }

    protected override void RegisterGUIEvents ()
    {

    }

    protected override void UnregisterGUIEvents ()
    {

    }

    protected override void Awake()
    {
        // The static instance is set before the base Awake runs.
        instance = this;
        base.Awake ();
    }

    public void RequestReconnect()
    {
        // The dialog gets two buttons: cancelling clears the stored reconnect data, and accepting
        // asks NetworkManager to rejoin the game.
        UIDialog.OnButtonClick[] delegates = new UIDialog.OnButtonClick[] {
                OnReconnectToGameCancel,
                OnReconnectToGame
            };

        UIPopup.instance.Show(UIPopup.PopupType.RECONNECT_REQUEST, delegates);
    }

    public void OnReconnectToGame()
    {
        NetworkManager.instance.ReconnectToGame();
    }

    public void OnReconnectToGameCancel()
    {
        PrefsKeys.RemoveReconnectData();
    }

}
