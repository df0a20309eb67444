/*
 * Shows the login menu and moves to ConnectingDB. It does this at once when the account is not
 * logged in, or after SetPlayerName when a logged-in account is shown the mobile panel.
 */
using UnityEngine;

public class LoginState : GameState
{
    public LoginState ()
    {
    }

    public bool PlayerNameWasEntered { get; set; }

    public override void EnterLogic ()
    {
        base.EnterLogic ();
    }

    public override void ExitLogic ()
    {
        base.ExitLogic ();
    }

    public override void EnterGUI ()
    {
        // Any popup left over from the previous state is hidden before the base GUI setup runs.
        _GUI._Daikon.Popup.UIPopup.instance.Hide();
        base.EnterGUI ();

        _GUI._Daikon.Menu.UILogin login = (_GUI._Daikon.Menu.UIMenuManager.GoToMenu(_GUI._Daikon.Core.UIMenuType.Login) as _GUI._Daikon.Menu.UILogin);

        // A player who is not logged in is sent straight to ConnectingDB, and the login menu that
        // was just opened is not used.
        if (!PlayerAccount.IsLoggedIn)
        {
            GameStateManager.GoToState(GameStateType.ConnectingDB);
        }
        else
        {
            login.ShowPanelMobile();
        }
    }

    public void SetPlayerName(string username)
    {
        PlayerAccount.PlayerName = username;
        // Records that a name came from this screen before moving on, so ConnectingDB can read the
        // flag.
        PlayerNameWasEntered = true;
        GameStateManager.GoToState(GameStateType.ConnectingDB);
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
}
