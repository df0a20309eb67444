namespace QuickgameData
{
    /// <summary>
    /// State of a room as kept in its properties (as a byte). WaitingForPlayers is 0.
    /// </summary>
    public enum RoomState : byte
    {
        WaitingForPlayers,
        AllPlayersReady,
        Started,
        Break,
        EndGame,
        AFTERGAME,
        GameHasConcluded
    }
}
