/*
 * Switches the active game state: the old state's logic and GUI exit, then the new one's logic and
 * GUI enter, with events raised before and after the change.
 */
using System;
using _GUI._Daikon.Popup;
using UnityEngine;

public class GameStateManager : PersistentSingleton<GameStateManager>
{
    public event Action<GameStateType> onStateChanged;
    public event OnGameStateChange onStateChange;

    public static GameStateItem Current;
    public static GameStateType incomingStateType;

    public static IGameState GoToState(GameStateType type, bool force = false)
    {
        // Fires before any check, so listeners see the request even when it changes nothing.
        if (instance.onStateChange != null)
            instance.onStateChange(Current != null ? Current.Type : GameStateType.None, type);
        incomingStateType = type;

        if (Current != null)
        {
            if (Current.Type == type)
            {
                // A request for the current type returns it unchanged unless force is set, in
                // which case the same state exits and re-enters.
                if (force == false)
                    return Current.State;
            }

            Current.State.ExitLogic();
            Current.State.ExitGUI();
        }

        // An unregistered type yields null here, and the next line then throws.
        Current = GameStates.instance.GetGameStateItem(type);
        Current.State.EnterLogic();
        Current.State.EnterGUI();
        if (instance.onStateChanged != null)
            instance.onStateChanged(type);

        incomingStateType = GameStateType.None;
        return Current.State;
    }


    protected override void OnDestroy()
    {
        // Only the live singleton clears the static Current, so a destroyed duplicate leaves it
        // intact.
        if (instance == this)
            Current = null;
        base.OnDestroy();
    }
}
