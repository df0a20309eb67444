using System;
using System.Collections.Generic;
using System.Linq;
using Matchmaking;
using QuickgameData;

namespace MatchmakingClient
{
    /// <summary>
    /// Client of the matchmaking server. Requests go out at once; the server's answers are queued
    /// and handed to the events when Service() runs (every frame, on the game's thread).
    /// </summary>
    public class QuickGameClient
    {
        public static QuickGameClient Instance { get; private set; }

        public event Action<QuickgameOperationCodes, QuickgameStatus, string, string> OnRequestReturn;
        public event Action<QuickgameStatus, int> OnStatusUpdate;
        public event Action<QuickgameStatus, RoomData> OnRoomFound;

        private MatchmakingServer.Session session;

        private QuickGameClient(string address)
        {
            Address = address;
            session = MatchmakingServer.Get(address).Connect();
        }

        public string Address { get; private set; }

        /// <summary>
        /// Connects the client to the matchmaking server at the address; it becomes Instance.
        /// </summary>
        public static QuickGameClient Connect(string address)
        {
            if (Instance != null)
                Instance.Disconnect();
            Instance = new QuickGameClient(address);
            return Instance;
        }

        public void Disconnect()
        {
            if (session != null)
                session.Close();
            session = null;
        }

        public void RequestRoom(PlayerData player, string map, RoomTag tag)
        {
            RequestRoom(player, null, map, tag, null);
        }

        /// <summary>
        /// Searches a room for the player and the friends of the party. The answer to a party
        /// request carries the token the friends join with.
        /// </summary>
        public void RequestRoom(PlayerData player, List<PlayerData> players, string map, RoomTag tag, string region)
        {
            Request(player, players, map, tag, false);
        }

        /// <summary>
        /// Searches a room on development servers only.
        /// </summary>
        public void RequestDevRoom(PlayerData player, string map, RoomTag tag)
        {
            Request(player, null, map, tag, true);
        }

        /// <summary>
        /// Joins the party a friend opened, on the server the friend uses.
        /// </summary>
        public void JoinParty(PlayerData player, string token, string serverAddress, string region)
        {
            if (!string.IsNullOrEmpty(serverAddress) && serverAddress != Address)
            {
                Disconnect();
                Address = serverAddress;
                session = MatchmakingServer.Get(serverAddress).Connect();
            }
            EnsureSession().JoinParty(ToEntry(player), token);
        }

        public void RequestCancel()
        {
            if (session != null)
                session.Cancel();
        }

        /// <summary>
        /// Hands the answers received since the last call to the events.
        /// </summary>
        public void Service()
        {
            if (session == null)
                return;
            MatchmakingServer.Message message;
            while (session != null && session.TryReceive(out message))
            {
                Dispatch(message);
            }
        }

        private void Request(PlayerData player, List<PlayerData> players, string map, RoomTag tag, bool dev)
        {
            MatchmakingServer.PlayerEntry[] friends = players == null
                ? null
                : players.Where(p => p != null).Select(p => ToEntry(p)).ToArray();
            EnsureSession().RequestRoom(ToEntry(player), friends, map, tag.ToString(), dev);
        }

        private MatchmakingServer.Session EnsureSession()
        {
            if (session == null)
                session = MatchmakingServer.Get(Address).Connect();
            return session;
        }

        private static MatchmakingServer.PlayerEntry ToEntry(PlayerData player)
        {
            return new MatchmakingServer.PlayerEntry { Id = player.Id, Name = player.Name, UserId = player.UserID };
        }

        private void Dispatch(MatchmakingServer.Message message)
        {
            QuickgameStatus status = ParseEnum(message.Status, QuickgameStatus.EAllProviderServersNotAvailable);
            switch (message.Kind)
            {
                case "RequestReturn":
                    if (OnRequestReturn != null)
                        OnRequestReturn(ParseEnum(message.Operation, QuickgameOperationCodes.RequestRoom), status, message.GameId, message.ServerAddress);
                    break;
                case "StatusUpdate":
                    if (OnStatusUpdate != null)
                        OnStatusUpdate(status, message.WaitTimeInSeconds);
                    break;
                case "RoomFound":
                    if (OnRoomFound != null)
                    {
                        RoomData room = new RoomData
                        {
                            Name = message.RoomName,
                            Map = message.Map,
                            Tag = ParseEnum(message.Tag, RoomTag.None),
                            FirstTeam = message.FirstTeam ?? new int[0],
                            SecondTeam = message.SecondTeam ?? new int[0]
                        };
                        OnRoomFound(status, room);
                    }
                    break;
            }
        }

        private static T ParseEnum<T>(string value, T fallback) where T : struct
        {
            T result;
            return value != null && Enum.TryParse(value, out result) ? result : fallback;
        }
    }
}
