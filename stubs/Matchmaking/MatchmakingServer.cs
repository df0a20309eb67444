// Stand-in for the game's matchmaking server: it queues match requests by map and room tag, forms a room once enough players wait (handing them the room of a game master waiting on the room server), and keeps party tokens for friends who search together. Everything is in memory. When PROGRAM_SERVERS names the stand-in server program (stubs/Servers), a session's calls and answers go to the server held there.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Matchmaking
{
    /// <summary>
    /// One server per address. Requests come in through a Session; answers go back to the
    /// sessions' queues as Messages (a status name, a wait time, room data or a party token).
    /// </summary>
    public partial class MatchmakingServer
    {
        private static readonly Dictionary<string, MatchmakingServer> servers = new Dictionary<string, MatchmakingServer>();

        /// <summary>
        /// Players a room needs, by room tag name. Tags not listed need DefaultRoomSize. A PvP room
        /// takes a player for each team; its game master fills the teams with bots.
        /// </summary>
        public readonly Dictionary<string, int> RoomSizes = new Dictionary<string, int>
        {
            { "INSTANT_COOP_BOT_EASY", 1 },
            { "INSTANT_COOP_BOT_MEDIUM", 1 },
            { "INSTANT_COOP_BOT_HARD", 1 },
            { "Tutorial", 1 },
            { "PVP", 2 },
            { "PVPCoop", 3 },
            { "CoopBoss", 3 },
            { "CoopBossYellow", 3 },
            { "CoopTraining", 3 },
            { "RankedDuel", 2 },
            { "NonRankedDuel", 2 }
        };

        public int DefaultRoomSize = 6;

        /// <summary>
        /// Seconds a search is expected to take while the queue fills.
        /// </summary>
        public int EstimatedWaitSeconds = 60;

        public readonly string Address;

        private readonly object sync = new object();
        private readonly List<Request> queue = new List<Request>();
        private readonly Dictionary<string, Request> parties = new Dictionary<string, Request>();
        private readonly HashSet<string> roomsHandedOut = new HashSet<string>();

        private MatchmakingServer(string address)
        {
            Address = address;
        }

        public static MatchmakingServer Get(string address)
        {
            lock (servers)
            {
                MatchmakingServer server;
                if (!servers.TryGetValue(address ?? string.Empty, out server))
                {
                    server = new MatchmakingServer(address);
                    servers[address ?? string.Empty] = server;
                }
                return server;
            }
        }

        public Session Connect()
        {
            return ServerLink.Link.Enabled ? ConnectRemote() : new Session(this);
        }

        /// <summary>A player taking part in a request.</summary>
        public class PlayerEntry
        {
            public int Id;
            public string Name;
            public int UserId;
        }

        /// <summary>An answer or update sent to a session.</summary>
        public class Message
        {
            /// <summary>RequestReturn, StatusUpdate or RoomFound.</summary>
            public string Kind;
            /// <summary>The operation answered, for RequestReturn.</summary>
            public string Operation;
            /// <summary>Success, OK, Waiting, SEARCHING, EXTENDING, FULL, QUICKGAME_BEGIN, OperationCanceled, ...</summary>
            public string Status;
            public int WaitTimeInSeconds;
            public string GameId;
            public string ServerAddress;
            public string RoomName;
            public string Map;
            public string Tag;
            public int[] FirstTeam;
            public int[] SecondTeam;
        }

        private class Request
        {
            public Session Session;
            public List<Session> PartySessions = new List<Session>();
            public List<PlayerEntry> Players = new List<PlayerEntry>();
            public List<string> InvitedNames = new List<string>();
            public string Map;
            public string Tag;
            public bool Dev;
            public string PartyToken;
            public DateTime Since;
        }

        /// <summary>A client's connection to the server.</summary>
        public partial class Session
        {
            private readonly MatchmakingServer server;
            private readonly Queue<Message> incoming = new Queue<Message>();

            internal Session(MatchmakingServer server)
            {
                this.server = server;
            }

            public bool Closed { get; private set; }

            /// <summary>
            /// Asks for a room for the player on the map. With friends given, a party token is
            /// answered first; the room is searched once all friends joined the party.
            /// </summary>
            public void RequestRoom(PlayerEntry player, PlayerEntry[] friends, string map, string tag, bool dev)
            {
                if (remote)
                    Call("RequestRoom", Entry(player), friends == null ? null : friends.Select(f => (object)Entry(f)).ToList(), map, tag, dev);
                else
                    server.HandleRequest(this, player, friends, map, tag, dev);
            }

            public void JoinParty(PlayerEntry player, string token)
            {
                if (remote)
                    Call("JoinParty", Entry(player), token);
                else
                    server.HandleJoinParty(this, player, token);
            }

            public void Cancel()
            {
                if (remote)
                    Call("Cancel");
                else
                    server.HandleCancel(this);
            }

            public void Close()
            {
                if (Closed)
                    return;
                if (link != null)
                    link.Close();
                else if (!remote)
                    server.HandleCancel(this);
                Closed = true;
            }

            public bool TryReceive(out Message message)
            {
                lock (incoming)
                {
                    if (incoming.Count == 0)
                    {
                        message = null;
                        return false;
                    }
                    message = incoming.Dequeue();
                    return true;
                }
            }

            internal void Send(Message message)
            {
                if (Closed)
                    return;
                if (forward != null)
                {
                    forward(message);
                    return;
                }
                lock (incoming)
                {
                    incoming.Enqueue(message);
                }
            }
        }

        private int RoomSize(string tag)
        {
            int size;
            return tag != null && RoomSizes.TryGetValue(tag, out size) ? size : DefaultRoomSize;
        }

        private void HandleRequest(Session session, PlayerEntry player, PlayerEntry[] friends, string map, string tag, bool dev)
        {
            lock (sync)
            {
                RemoveSession(session);
                Request request = new Request { Session = session, Map = map, Tag = tag, Dev = dev, Since = DateTime.UtcNow };
                request.Players.Add(player);
                request.PartySessions.Add(session);
                string operation = dev ? "RequestDevRoom" : "RequestRoom";
                if (friends != null && friends.Length > 0)
                {
                    request.InvitedNames.AddRange(friends.Where(f => f != null && f.Name != player.Name).Select(f => f.Name));
                }
                if (request.InvitedNames.Count > 0)
                {
                    request.PartyToken = Guid.NewGuid().ToString("N");
                    parties[request.PartyToken] = request;
                    session.Send(new Message { Kind = "RequestReturn", Operation = operation, Status = "Success", GameId = request.PartyToken, ServerAddress = Address });
                    return;
                }
                session.Send(new Message { Kind = "RequestReturn", Operation = operation, Status = "Success", ServerAddress = Address });
                Enqueue(request);
            }
        }

        private void HandleJoinParty(Session session, PlayerEntry player, string token)
        {
            lock (sync)
            {
                Request party;
                if (token == null || !parties.TryGetValue(token, out party))
                {
                    session.Send(new Message { Kind = "RequestReturn", Operation = "JoinParty", Status = "OperationCanceled" });
                    return;
                }
                party.Players.Add(player);
                party.PartySessions.Add(session);
                party.InvitedNames.Remove(player.Name);
                session.Send(new Message { Kind = "RequestReturn", Operation = "JoinParty", Status = "Success", GameId = token, ServerAddress = Address });
                if (party.InvitedNames.Count == 0)
                {
                    parties.Remove(token);
                    Enqueue(party);
                }
            }
        }

        private void HandleCancel(Session session)
        {
            lock (sync)
            {
                if (RemoveSession(session))
                    session.Send(new Message { Kind = "StatusUpdate", Status = "OperationCanceled", WaitTimeInSeconds = 0 });
            }
        }

        /// <summary>Takes the session out of every waiting request; the rest of its party is told.</summary>
        private bool RemoveSession(Session session)
        {
            bool removed = false;
            foreach (Request request in queue.Concat(parties.Values).Where(r => r.PartySessions.Contains(session)).ToList())
            {
                removed = true;
                queue.Remove(request);
                if (request.PartyToken != null)
                    parties.Remove(request.PartyToken);
                foreach (Session other in request.PartySessions.Where(s => s != session))
                    other.Send(new Message { Kind = "StatusUpdate", Status = "OperationCanceled", WaitTimeInSeconds = 0 });
            }
            return removed;
        }

        /// <summary>Queues the request and forms rooms from the requests waiting for the same map and tag.</summary>
        private void Enqueue(Request request)
        {
            queue.Add(request);
            int size = RoomSize(request.Tag);
            List<Request> waiting = queue.Where(r => r.Map == request.Map && r.Tag == request.Tag && r.Dev == request.Dev).ToList();
            List<Request> chosen = new List<Request>();
            int count = 0;
            foreach (Request candidate in waiting)
            {
                if (count + candidate.Players.Count > size)
                    continue;
                chosen.Add(candidate);
                count += candidate.Players.Count;
                if (count == size)
                    break;
            }
            if (count < size)
            {
                int waited = (int)(DateTime.UtcNow - request.Since).TotalSeconds;
                foreach (Session session in request.PartySessions)
                    session.Send(new Message { Kind = "StatusUpdate", Status = "SEARCHING", WaitTimeInSeconds = EstimatedWaitSeconds - waited });
                return;
            }
            FormRoom(chosen);
        }

        private void FormRoom(List<Request> requests)
        {
            foreach (Request request in requests)
                queue.Remove(request);

            List<PlayerEntry> players = requests.SelectMany(r => r.Players).ToList();
            List<int> first = new List<int>();
            List<int> second = new List<int>();
            // Parties stay together; each request goes to the team with fewer players.
            foreach (Request request in requests.OrderByDescending(r => r.Players.Count))
            {
                List<int> team = first.Count <= second.Count ? first : second;
                team.AddRange(request.Players.Select(p => p.UserId));
            }
            Request any = requests[0];
            // The room of a game master waiting on the room server, handed out once; none when no
            // master waits.
            string roomName = ExitGames.Client.Photon.Loopback.RoomServer.Instance.RoomsWaitingForPlayers().FirstOrDefault(name => !roomsHandedOut.Contains(name));
            if (roomName != null)
                roomsHandedOut.Add(roomName);
            foreach (Session session in requests.SelectMany(r => r.PartySessions))
            {
                session.Send(new Message { Kind = "StatusUpdate", Status = "QUICKGAME_BEGIN", WaitTimeInSeconds = 0 });
                session.Send(new Message
                {
                    Kind = "RoomFound",
                    Status = "OK",
                    RoomName = roomName,
                    Map = any.Map,
                    Tag = any.Tag,
                    FirstTeam = first.ToArray(),
                    SecondTeam = second.ToArray(),
                    ServerAddress = Address
                });
            }
        }
    }
}
