/*
 * Builds a listing view of a Photon room from a RoomInfo, copying its name, counts and open flag
 * and reading each custom room property with a fallback for when the key is absent. The raw player
 * and max counts stay private: PlayerCount and MaxPlayers derive what the room list shows by
 * taking out spectator slots and one extra occupant. The read-only flags (IsGameRunning,
 * ForReconnect, GameHasEnded, IsCoop, isVisible) all derive from the cached state and tag, so they
 * reflect the room only as it was when the RoomInfo was read.
 */
namespace Assets._Network
{
    using ExitGames.Client.Photon;
    using QuickgameData;
    using Debug = UnityEngine.Debug;
    using Assets._Client;
    using Assets._Localization.Scripts;
    using Assets._Network.Photon.LoadbalancingApi;


    public class Room
    {
        /// <summary>
        /// Spectator slots reserved inside the raw max, subtracted in MaxPlayers.
        /// </summary>
        public const byte MaxSpectators = 4;
        public string idName;
        public string displayName;
        private int playerCount;
        public int SpectatorCount;
        private int maxPlayers;
        public bool isOpen;
        public bool addBots;
        public string mapAsset;
        public long matchID;
        public RoomTag tag;
        public DraftType draft;

        private RoomState roomState;

        public MapType maptype;
        /// <summary>
        /// Gets the game mode, that will be played in this room.
        /// </summary>
        public GameMode mode;

        public string branch;

        public Room()
        {
            
        }

        /// <summary>
        /// A null info returns at once, leaving every field at its default, so roomState stays at
        /// the enum's zero value.
        /// </summary>
        public Room(RoomInfo info)
        {
            if (info == null)
                return;

            this.idName = info.Name;
            this.playerCount = info.PlayerCount;
            this.maxPlayers = info.MaxPlayers;
            this.isOpen = info.IsOpen;

            displayName = info.CustomProperties[Codes.RoomProperty.RoomDisplayName] != null
                            ? (string) info.CustomProperties[Codes.RoomProperty.RoomDisplayName]
                            : idName;

            addBots = info.CustomProperties[Codes.RoomProperty.AddBots] != null
                      && (bool)info.CustomProperties[Codes.RoomProperty.AddBots];

            // A room without a state property is treated as Started, so IsGameRunning reports true
            // for it.
            roomState = info.CustomProperties[Codes.RoomProperty.RoomState] != null
                            ? (RoomState) (byte) info.CustomProperties[Codes.RoomProperty.RoomState]
                            : RoomState.Started;

            mapAsset = info.CustomProperties[Codes.RoomProperty.MapAsset] != null
                            ? info.CustomProperties[Codes.RoomProperty.MapAsset].ToString()
                            : null;

            // Missing tag, map type, draft and mode properties fall back to RankedS, Map3x3,
            // AllPick and Classic.
            tag = (RoomTag)(byte)(info.CustomProperties[Codes.RoomProperty.Tag] ?? RoomTag.RankedS);
            maptype = (MapType)(int)(info.CustomProperties[Codes.RoomProperty.MapType] ?? MapType.Map3x3);
            draft = (DraftType)(byte)(info.CustomProperties[Codes.RoomProperty.Draft] ?? DraftType.AllPick);
            mode = (GameMode)(byte)(info.CustomProperties[Codes.RoomProperty.GameMode] ?? GameMode.Classic);

            // An absent branch reads as the literal "no property" rather than null.
            branch = (string)info.CustomProperties[Codes.RoomProperty.Branch] ?? "no property";
            SpectatorCount = info.CustomProperties[Codes.RoomProperty.SpectatorCount] != null ? (int)info.CustomProperties[Codes.RoomProperty.SpectatorCount] : 0;

            // Unboxing needs the exact boxed type, so a match ID stored as an int makes the long
            // cast throw InvalidCastException; the catch then reads it as an int and widens it. An
            // absent key gives -1 on either path.
            try
            {
                matchID = info.CustomProperties[Codes.RoomProperty.MatchID] != null ? (long)info.CustomProperties[Codes.RoomProperty.MatchID] : -1;
            }
            catch
            {
                matchID = info.CustomProperties[Codes.RoomProperty.MatchID] != null ? (int)info.CustomProperties[Codes.RoomProperty.MatchID] : -1;
            }
        }

        /// <summary>
        /// Example: a raw count of 6 with 1 spectator reports 6 - 1 - 1 = 4; a room holding one
        /// occupant and no spectators reports 0.
        /// </summary>
        public int PlayerCount
        {
            get
            {
                return -1 + playerCount - SpectatorCount;
            }
        }

        /// <summary>
        /// Example: a raw max of 15 reports 15 - 4 - 1 = 10.
        /// </summary>
        public int MaxPlayers
        {
            get
            {
                return -1 + maxPlayers - Room.MaxSpectators;
            }
        }

        public bool isVisible
        {
            get
            {
                // A room holding only its master, waiting for the players matchmaking sends it (a
                // room without a tag), is hidden from the list; a custom room is listed at once.
                if (playerCount == 1 && tag == RoomTag.None)
                    return false;
                return true;
            }
        }

		/// <summary>
		/// Every state other than WaitingForPlayers counts as running, including Break and
		/// GameHasConcluded.
		/// </summary>
		public bool IsGameRunning
        {
            get
            {
			    return roomState != RoomState.WaitingForPlayers;
            }
        }

        public bool ForReconnect
        {
            get
            {
                return roomState == RoomState.Break;
            }
        }

        public bool GameHasEnded
        {
            get
            {
                return roomState == RoomState.GameHasConcluded;
            }
        }

		public bool IsCoop
        {
            get
            {
                return tag == RoomTag.CoopBoss || tag == RoomTag.CoopTraining || tag == RoomTag.CoopBossYellow;
            }
        }

        /// <summary>Summarizes the cached properties as string.</summary>
        /// <returns>String summary of the properties.</returns>
        public override string ToString()
        {
            // Uses the derived PlayerCount and MaxPlayers, not the raw counts.
            return string.Format("Room name: {0}, visible name {1}, players {2}, max players {3}, spectators {4}, addBots {5}, map {6}, tag {7}, roomState {8}, isOpen {9}, mode {10}, branch {11}", this.idName, displayName, this.PlayerCount, this.MaxPlayers, this.SpectatorCount, this.addBots, this.mapAsset, this.tag, this.roomState, this.isOpen, this.mode, this.branch);
        }
    }
}
