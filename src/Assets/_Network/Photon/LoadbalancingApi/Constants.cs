namespace Assets._Network.Photon.LoadbalancingApi
{
    /// <summary>
    /// Operation codes of the Photon LoadBalancing protocol.
    /// </summary>
    public static class OperationCode
    {
        public const byte Authenticate = 230;
        public const byte JoinLobby = 229;
        public const byte LeaveLobby = 228;
        public const byte CreateGame = 227;
        public const byte JoinGame = 226;
        public const byte JoinRandomGame = 225;
        public const byte Leave = 254;
        public const byte RaiseEvent = 253;
        public const byte SetProperties = 252;
        public const byte GetProperties = 251;
    }

    /// <summary>
    /// Parameter codes of the Photon LoadBalancing protocol.
    /// </summary>
    public static class ParameterCode
    {
        public const byte Address = 230;
        public const byte UserId = 225;
        public const byte ApplicationId = 224;
        public const byte AppVersion = 220;
        public const byte MatchMakingType = 223;
        public const byte GameList = 222;
        public const byte RoomName = 255;
        public const byte ActorNr = 254;
        public const byte TargetActorNr = 253;
        public const byte ActorList = 252;
        public const byte Properties = 251;
        public const byte Broadcast = 250;
        public const byte PlayerProperties = 249;
        public const byte GameProperties = 248;
        public const byte Cache = 247;
        public const byte ReceiverGroup = 246;
        public const byte Data = 245;
        public const byte Code = 244;
        public const byte CleanupCacheOnLeave = 241;
        public const byte CreateIfNotExists = 215;
        public const byte MasterClientId = 203;
    }

    /// <summary>
    /// Byte keys of the room properties the server itself handles.
    /// </summary>
    public static class GamePropertyKey
    {
        public const byte MaxPlayers = 255;
        public const byte IsVisible = 254;
        public const byte IsOpen = 253;
        public const byte PlayerCount = 252;
        public const byte Removed = 251;
        public const byte PropsListedInLobby = 250;
        public const byte CleanupCacheOnLeave = 249;
    }

    /// <summary>
    /// Byte keys of the actor properties the client itself handles.
    /// </summary>
    public static class ActorProperties
    {
        public const byte PlayerName = 255;
    }

    /// <summary>
    /// Who receives a raised event.
    /// </summary>
    public enum ReceiverGroup : byte
    {
        Others = 0,
        All = 1,
        MasterClient = 2
    }

    /// <summary>
    /// How the server caches a raised event for actors joining later.
    /// </summary>
    public enum EventCaching : byte
    {
        DoNotCache = 0,
        AddToRoomCache = 4,
        AddToRoomCacheGlobal = 5,
        RemoveFromRoomCache = 6
    }

    /// <summary>
    /// Return codes of operations. Ok is 0.
    /// </summary>
    public enum ErrorCode : short
    {
        Ok = 0,
        OperationNotAllowedInCurrentState = -3,
        InvalidOperationCode = -2,
        InternalServerError = -1,
        InvalidAuthentication = 32767,
        GameIdAlreadyExists = 32766,
        GameFull = 32765,
        GameClosed = 32764,
        ServerFull = 32762,
        UserBlocked = 32761,
        NoRandomMatchFound = 32760,
        GameDoesNotExist = 32758
    }
}
