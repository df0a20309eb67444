using _GUI._Daikon.Core;
using _GUI._Daikon.Menu;

/// <summary>
/// The room's lobby, entered once a room is joined or a solo match is set up. It starts the
/// lobby logic for the room and shows the lobby menu. Leaving for anything but the game's
/// loading drops that logic.
/// </summary>
public class RoomLobbyState : GameState
{
    public override void EnterLogic()
    {
        base.EnterLogic();
        RoomLobbyLogic.Initialize();
    }

    public override void ExitLogic()
    {
        base.ExitLogic();
        if (GameStateManager.incomingStateType != GameStateType.LoadingGame)
        {
            RoomLobbyLogic.DeactiveOld();
        }
    }

    public override void EnterGUI()
    {
        base.EnterGUI();
        UIMenuManager.GoToMenu(UIMenuType.RoomLobby);
    }

    protected override void RegisterLogicEvents()
    {
    }

    protected override void UnregisterLogicEvents()
    {
    }

    protected override void RegisterGUIEvents()
    {
    }

    protected override void UnregisterGUIEvents()
    {
    }
}
