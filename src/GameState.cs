using UnityEngine;

/// <summary>
/// The states in the order a session passes them. The lower-case names mark ranges for the
/// callers that compare states: from LOADING_LEVEL (and home_city) on the player is in a match,
/// until lobby.
/// </summary>
public enum GameStateType
{
    None,
    Initializing,
    LoadingMenu,
    Login,
    ConnectingDB,
    MainMenu,
    RoomLobby,
    ConnectingRoom,
    LoadingGame,
    PlayingGame,
    AfterGame,

    LOADING_LEVEL = LoadingGame,
    home_city = LoadingGame,
    lobby = AfterGame
}

public delegate void OnGameStateChange(GameStateType from, GameStateType to);

public interface IGameState
{
    void EnterLogic();
    void ExitLogic();
    void EnterGUI();
    void ExitGUI();
}

/// <summary>
/// A state of the session, a component on the GameStates object. Entering registers its event
/// handlers and leaving unregisters them, for the logic and the GUI side apart.
/// </summary>
public abstract class GameState : MonoBehaviour, IGameState
{
    protected virtual void Awake()
    {
    }

    public virtual void EnterLogic()
    {
        RegisterLogicEvents();
    }

    public virtual void ExitLogic()
    {
        UnregisterLogicEvents();
    }

    public virtual void EnterGUI()
    {
        RegisterGUIEvents();
    }

    public virtual void ExitGUI()
    {
        UnregisterGUIEvents();
    }

    protected abstract void RegisterLogicEvents();
    protected abstract void UnregisterLogicEvents();
    protected abstract void RegisterGUIEvents();
    protected abstract void UnregisterGUIEvents();
}
