/// <summary>
/// The match itself, from GameManager.StartGame until a winner is shown (AfterGame) or the game
/// is quit.
/// </summary>
public class PlayingGameState : GameState
{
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
