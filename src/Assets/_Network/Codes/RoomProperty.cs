namespace Assets._Network.Codes
{
    /// <summary>
    /// Keys of the custom room properties. All of them are shown in the lobby's room list.
    /// </summary>
    public static class RoomProperty
    {
        public const string RoomDisplayName = "RoomDisplayName";
        public const string AddBots = "AddBots";
        public const string RoomState = "RoomState";
        public const string MapAsset = "MapAsset";
        public const string Tag = "Tag";
        public const string MapType = "MapType";
        public const string Draft = "Draft";
        public const string GameMode = "GameMode";
        public const string Branch = "Branch";
        public const string SpectatorCount = "SpectatorCount";
        public const string MatchID = "MatchID";

        public static readonly string[] All = { RoomDisplayName, AddBots, RoomState, MapAsset, Tag, MapType, Draft, GameMode, Branch, SpectatorCount, MatchID };
    }
}
