namespace QuickgameData
{
    /// <summary>
    /// Answers and status updates of the matchmaking server.
    /// </summary>
    public enum QuickgameStatus
    {
        Success,
        OK,
        Waiting,
        SEARCHING,
        EXTENDING,
        FULL,
        QUICKGAME_BEGIN,
        OperationCanceled,
        EAllProviderServersNotAvailable,
        ECheckAccountRequestingError
    }
}
