/*
 * Shows a hero-selection hint shortly after the room lobby control is first shown. Closing the
 * hint ends the tutorial through SimpleTutorial.
 */
using Assets._Manager;
using Assets._Tutorial;
using Assets.game;
using UnityEngine;
using _GUI._Daikon.Popup;
using _GUI._Daikon.Menu.RoomLobby;

public class TutorialRoomLobby : SimpleTutorial
{
    public TutorialRoomLobby()
    {
       
    }

    /// <summary>
    /// Returns false when the lobby instance does not exist yet, leaving ControlShown unhooked.
    /// </summary>
    public override bool Init()
    {
        messageType = TutorialMessageType.PermHide;

        if (UIRoomLobby.instance != null)
        {
            UIRoomLobby.instance.Control.ControlShown += OnLobbyShow;
            return true;
        }

        return false;
    }

    private void ClearConnections()
    {
        if (UIRoomLobby.instance != null)
        {
            UIRoomLobby.instance.Control.ControlShown -= OnLobbyShow;
        }
    }

    /// <summary>
    /// Unhooks on the first show, then delays the message by 0.1 seconds through GameManager.
    /// </summary>
    private void OnLobbyShow(dfControl control, bool value)
    {
        ClearConnections();
        GameManager.instance.StartFunctionAfterTime(ShowInfo, 0.1f);
    }

    private void ShowInfo()
    {
        if (InputManager.InputType != InputType.Pad)
        {
            ShowMessageProportional(LanguageManager.GetLocalizedString(LocalizationKey.POPUP_LOBBY_SELECT_HERO), _GUI._Daikon.Popup.DialogSize.Medium);
        }
        else
        {
            ShowMessageProportional(LanguageManager.GetLocalizedString(LocalizationKey.POPUP_LOBBY_SELECT_HERO), _GUI._Daikon.Popup.DialogSize.Medium);
        }
    }

    /// <summary>
    /// Unhooks again after the base finish, in case the lobby was never shown.
    /// </summary>
    protected override void OnTutorialFinish()
    {
        base.OnTutorialFinish();
        ClearConnections();
    }

}
