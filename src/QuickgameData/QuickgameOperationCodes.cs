namespace QuickgameData
{
    /// <summary>
    /// Requests a client sends to the matchmaking server.
    /// </summary>
    public enum QuickgameOperationCodes
    {
        RequestRoom,
        RequestDevRoom,
        JoinParty,
        Cancel
    }
}
