/*
 * Maps each game state type to its state object through a serialized list, with linear lookups by
 * type or by state instance.
 */
using System;
using UnityEngine;
using _GUI._Daikon.Popup;

[Serializable]
public class GameStateItem
{
    public GameStateType Type;
    public GameState State;

    public bool IsOutGame { get { return Type == GameStateType.LoadingMenu || Type == GameStateType.Login || Type == GameStateType.MainMenu || Type == GameStateType.RoomLobby; } }
}

public class GameStates : PersistentSingleton<GameStates>
{
    public GameStateItem[] stateItems;

    public GameStateItem GetGameStateItem(GameStateType type)
    {
        foreach (var item in stateItems)
        {
            if (item.Type == type)
                return item;
        }
        return null;
    }
    public GameStateItem GetGameStateItem(IGameState state)
    {
        foreach (var item in stateItems)
        {
            // Casting to object forces a reference comparison that bypasses any == overload; the
            // first match wins, and null means not found.
            if ((object)item.State == (object)state)
                return item;
        }
        return null;
    }
}
