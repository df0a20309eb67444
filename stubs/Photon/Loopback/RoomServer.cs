// Stand-in for the Photon realtime servers (master and game server of Photon LoadBalancing): an in-process room server holding rooms, actors, properties and cached events in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ExitGames.Client.Photon.Loopback
{
    /// <summary>
    /// Answers the LoadBalancing operations a PhotonPeer sends. A peer connected to
    /// GameServerAddress talks to the game server part (rooms, actors, events); any other address
    /// is the master (lobby, room lists, matchmaking), which sends clients on to GameServerAddress.
    /// </summary>
    public partial class RoomServer
    {
        private static class Op
        {
            public const byte Authenticate = 230, JoinLobby = 229, LeaveLobby = 228, CreateGame = 227, JoinGame = 226,
                JoinRandomGame = 225, Leave = 254, RaiseEvent = 253, SetProperties = 252, GetProperties = 251,
                ChangeGroups = 248, FindFriends = 222;
        }

        private static class Param
        {
            public const byte Address = 230, RoomName = 255, ActorNr = 254, TargetActorNr = 253, ActorList = 252,
                Properties = 251, Broadcast = 250, PlayerProperties = 249, GameProperties = 248, Cache = 247,
                ReceiverGroup = 246, Data = 245, Code = 244, CleanupCacheOnLeave = 241, UserId = 225,
                MatchMakingType = 223, GameList = 222, CreateIfNotExists = 215, FindFriendsRequestList = 1,
                FindFriendsResponseOnlineList = 1, FindFriendsResponseRoomIdList = 2, MasterClientId = 203,
                PeerCount = 229, GameCount = 228, MasterPeerCount = 227;
        }

        private static class Ev
        {
            public const byte GameList = 230, GameListUpdate = 229, AppStats = 226, Join = 255, Leave = 254, PropertiesChanged = 253;
        }

        private static class Err
        {
            public const short Ok = 0, OperationNotAllowedInCurrentState = -3, InvalidOperationCode = -2,
                InternalServerError = -1, GameIdAlreadyExists = 32766, GameFull = 32765, GameClosed = 32764,
                NoRandomMatchFound = 32760, GameDoesNotExist = 32758;
        }

        private static class Key
        {
            public const byte MaxPlayers = 255, IsVisible = 254, IsOpen = 253, PlayerCount = 252, Removed = 251,
                PropsListedInLobby = 250, CleanupCacheOnLeave = 249;
        }

        private const byte CacheDoNotCache = 0, CacheMergeCache = 1, CacheReplaceCache = 2, CacheRemoveCache = 3,
            CacheAddToRoomCache = 4, CacheAddToRoomCacheGlobal = 5, CacheRemoveFromRoomCache = 6, CacheRemoveFromRoomCacheForActorsLeft = 7;

        private const byte ReceiverOthers = 0, ReceiverAll = 1, ReceiverMasterClient = 2;

        public static readonly RoomServer Instance = new RoomServer();

        /// <summary>
        /// Milliseconds of the server clock. Follows the engine's frame clock, so time on the server
        /// runs with the game's frames.
        /// </summary>
        public static Func<int> Clock = () => (int)(UnityEngine.Time.realtimeSinceStartup * 1000f);

        /// <summary>The address the master sends clients to for the game server.</summary>
        public string GameServerAddress = "127.0.0.1:5056";

        private readonly object sync = new object();
        private readonly List<Connection> connections = new List<Connection>();
        private readonly List<ServerRoom> rooms = new List<ServerRoom>();
        private readonly Random random = new Random();
        private int serialMatchIndex;
        private int roomCounter;

        /// <summary>Ends every connection (the peers get DisconnectByServer) and drops all rooms.</summary>
        public void Reset()
        {
            List<Connection> all;
            lock (sync)
            {
                all = new List<Connection>(connections);
                connections.Clear();
                rooms.Clear();
            }
            foreach (Connection connection in all)
            {
                connection.Peer.DisconnectedByServer();
            }
        }

        /// <summary>
        /// The rooms waiting for their players, oldest first: open, visible, and holding only the
        /// actor that created them (a game master waiting for the players a matchmaker sends).
        /// </summary>
        public List<string> RoomsWaitingForPlayers()
        {
            lock (sync)
            {
                return rooms.Where(r => r.IsOpen && r.IsVisible && r.Actors.Count == 1 && r.Actors.Keys.First() == 1).Select(r => r.Name).ToList();
            }
        }

        internal Connection Accept(PhotonPeer peer, string address, string applicationName)
        {
            Connection connection = new Connection(this, peer, address == GameServerAddress);
            lock (sync)
            {
                connections.Add(connection);
            }
            return connection;
        }

        public class Connection
        {
            internal readonly RoomServer Server;
            internal readonly PhotonPeer Peer;
            internal readonly bool IsGameServer;
            internal string UserId;
            internal bool InLobby;
            internal ServerRoom Room;
            internal Actor Actor;
            internal bool Closed;

            internal Connection(RoomServer server, PhotonPeer peer, bool isGameServer)
            {
                Server = server;
                Peer = peer;
                IsGameServer = isGameServer;
            }

            internal void Receive(OperationRequest request)
            {
                Server.Handle(this, request);
            }

            internal void Close()
            {
                Server.Close(this);
            }
        }

        internal class Actor
        {
            public int Nr;
            public Connection Connection;
            public Hashtable Properties = new Hashtable();
        }

        internal class CachedEvent
        {
            public int ActorNr;
            public byte Code;
            public object Data;
        }

        internal class ServerRoom
        {
            public string Name;
            public Hashtable Properties = new Hashtable();
            public byte MaxPlayers;
            public bool IsOpen = true;
            public bool IsVisible = true;
            public object[] PropsListedInLobby;
            public bool CleanupCacheOnLeave = true;
            public int NextActorNr = 1;
            public SortedDictionary<int, Actor> Actors = new SortedDictionary<int, Actor>();
            public List<CachedEvent> Cache = new List<CachedEvent>();

            public bool IsFull
            {
                get { return MaxPlayers > 0 && Actors.Count >= MaxPlayers; }
            }

            public int MasterClientId
            {
                get { return Actors.Count == 0 ? 0 : Actors.Keys.First(); }
            }

            public int[] ActorList
            {
                get { return Actors.Keys.ToArray(); }
            }

            /// <summary>Custom properties plus the well-known keys, as sent to actors in the room.</summary>
            public Hashtable AllProperties()
            {
                Hashtable all = Properties.CloneAsHashtable();
                all[Key.MaxPlayers] = MaxPlayers;
                all[Key.IsOpen] = IsOpen;
                all[Key.IsVisible] = IsVisible;
                all[Key.CleanupCacheOnLeave] = CleanupCacheOnLeave;
                if (PropsListedInLobby != null)
                {
                    all[Key.PropsListedInLobby] = PropsListedInLobby;
                }
                return all;
            }

            /// <summary>The entry a lobby list holds: the listed custom properties (all when no list was given), max players, open state and player count.</summary>
            public Hashtable LobbyProperties()
            {
                Hashtable listed = new Hashtable();
                foreach (DictionaryEntry entry in Properties)
                {
                    if (PropsListedInLobby == null || PropsListedInLobby.Contains(entry.Key))
                    {
                        listed[entry.Key] = entry.Value;
                    }
                }
                listed[Key.MaxPlayers] = MaxPlayers;
                listed[Key.IsOpen] = IsOpen;
                listed[Key.PlayerCount] = (byte)Actors.Count;
                return listed;
            }
        }

        private void Handle(Connection connection, OperationRequest request)
        {
            lock (sync)
            {
                if (connection.Closed)
                {
                    return;
                }
                Dictionary<byte, object> p = request.Parameters ?? new Dictionary<byte, object>();
                switch (request.OperationCode)
                {
                    case Op.Authenticate:
                        connection.UserId = p.ContainsKey(Param.UserId) ? p[Param.UserId] as string : null;
                        // Every Authenticate request is answered Ok here. The Photon LoadBalancing
                        // servers check the application id and reject a wrong one.
                        Respond(connection, request.OperationCode, Err.Ok, null, null);
                        break;
                    case Op.JoinLobby:
                        HandleJoinLobby(connection, request);
                        break;
                    case Op.LeaveLobby:
                        connection.InLobby = false;
                        Respond(connection, request.OperationCode, Err.Ok, null, null);
                        break;
                    case Op.CreateGame:
                    case Op.JoinGame:
                    case Op.JoinRandomGame:
                        if (connection.IsGameServer)
                        {
                            HandleGameServerJoin(connection, request, p);
                        }
                        else
                        {
                            HandleMasterJoin(connection, request, p);
                        }
                        break;
                    case Op.Leave:
                        if (connection.Room == null)
                        {
                            Respond(connection, request.OperationCode, Err.OperationNotAllowedInCurrentState, "Not in a room.", null);
                            break;
                        }
                        RemoveActor(connection);
                        Respond(connection, request.OperationCode, Err.Ok, null, null);
                        break;
                    case Op.RaiseEvent:
                        HandleRaiseEvent(connection, request, p);
                        break;
                    case Op.SetProperties:
                        HandleSetProperties(connection, request, p);
                        break;
                    case Op.GetProperties:
                        HandleGetProperties(connection, request);
                        break;
                    case Op.ChangeGroups:
                        // Interest groups are acknowledged but never stored, and RaiseEvent
                        // ignores any group parameter. Photon's servers deliver a group's events
                        // only to actors subscribed to that group.
                        Respond(connection, request.OperationCode, Err.Ok, null, null);
                        break;
                    case Op.FindFriends:
                        HandleFindFriends(connection, request, p);
                        break;
                    default:
                        Respond(connection, request.OperationCode, Err.InvalidOperationCode, "Unknown operation code " + request.OperationCode, null);
                        break;
                }
            }
        }

        private void HandleJoinLobby(Connection connection, OperationRequest request)
        {
            if (connection.IsGameServer)
            {
                Respond(connection, request.OperationCode, Err.OperationNotAllowedInCurrentState, "JoinLobby is a master server operation.", null);
                return;
            }
            connection.InLobby = true;
            Respond(connection, request.OperationCode, Err.Ok, null, null);
            Hashtable list = new Hashtable();
            foreach (ServerRoom room in rooms.Where(r => r.IsVisible))
            {
                list[room.Name] = room.LobbyProperties();
            }
            SendEvent(connection, Ev.GameList, new Dictionary<byte, object> { { Param.GameList, list } });
            SendEvent(connection, Ev.AppStats, new Dictionary<byte, object>
            {
                { Param.PeerCount, connections.Count(c => c.IsGameServer) },
                { Param.MasterPeerCount, connections.Count(c => !c.IsGameServer) },
                { Param.GameCount, rooms.Count }
            });
        }

        /// <summary>The master checks the request against the rooms it knows and names the game server to go to.</summary>
        private void HandleMasterJoin(Connection connection, OperationRequest request, Dictionary<byte, object> p)
        {
            string name = p.ContainsKey(Param.RoomName) ? p[Param.RoomName] as string : null;
            if (request.OperationCode == Op.CreateGame)
            {
                if (string.IsNullOrEmpty(name))
                {
                    name = NewRoomName();
                }
                else if (FindRoom(name) != null)
                {
                    Respond(connection, request.OperationCode, Err.GameIdAlreadyExists, "A game with the specified id already exist.", null);
                    return;
                }
            }
            else if (request.OperationCode == Op.JoinGame)
            {
                ServerRoom room = FindRoom(name);
                bool create = p.ContainsKey(Param.CreateIfNotExists) && IsTrue(p[Param.CreateIfNotExists]);
                short error = room == null ? (create ? Err.Ok : Err.GameDoesNotExist) : JoinError(room);
                if (error != Err.Ok)
                {
                    Respond(connection, request.OperationCode, error, ErrorText(error), null);
                    return;
                }
            }
            else
            {
                ServerRoom room = FindRandomRoom(p);
                if (room == null)
                {
                    Respond(connection, request.OperationCode, Err.NoRandomMatchFound, "No match found", null);
                    return;
                }
                name = room.Name;
            }
            Respond(connection, request.OperationCode, Err.Ok, null, new Dictionary<byte, object>
            {
                { Param.Address, GameServerAddress },
                { Param.RoomName, name }
            });
        }

        private void HandleGameServerJoin(Connection connection, OperationRequest request, Dictionary<byte, object> p)
        {
            if (connection.Room != null)
            {
                Respond(connection, request.OperationCode, Err.OperationNotAllowedInCurrentState, "Already joined to a room.", null);
                return;
            }
            string name = p.ContainsKey(Param.RoomName) ? p[Param.RoomName] as string : null;
            ServerRoom room = FindRoom(name);
            bool create = request.OperationCode == Op.CreateGame
                || (request.OperationCode == Op.JoinGame && room == null && p.ContainsKey(Param.CreateIfNotExists) && IsTrue(p[Param.CreateIfNotExists]));
            if (request.OperationCode == Op.JoinRandomGame)
            {
                Respond(connection, request.OperationCode, Err.OperationNotAllowedInCurrentState, "JoinRandomGame is a master server operation.", null);
                return;
            }
            if (create)
            {
                if (room != null)
                {
                    Respond(connection, request.OperationCode, Err.GameIdAlreadyExists, "A game with the specified id already exist.", null);
                    return;
                }
                room = new ServerRoom { Name = string.IsNullOrEmpty(name) ? NewRoomName() : name };
                Hashtable gameProperties = p.ContainsKey(Param.GameProperties) ? p[Param.GameProperties] as Hashtable : null;
                ApplyRoomProperties(room, gameProperties);
                if (p.ContainsKey(Param.CleanupCacheOnLeave))
                {
                    room.CleanupCacheOnLeave = IsTrue(p[Param.CleanupCacheOnLeave]);
                }
                rooms.Add(room);
            }
            else
            {
                short error = room == null ? Err.GameDoesNotExist : JoinError(room);
                if (error != Err.Ok)
                {
                    Respond(connection, request.OperationCode, error, ErrorText(error), null);
                    return;
                }
            }

            Actor actor = new Actor { Nr = room.NextActorNr++, Connection = connection };
            Hashtable playerProperties = p.ContainsKey(Param.PlayerProperties) ? p[Param.PlayerProperties] as Hashtable : null;
            if (playerProperties != null)
            {
                actor.Properties.Merge(playerProperties);
            }
            room.Actors.Add(actor.Nr, actor);
            connection.Room = room;
            connection.Actor = actor;

            Hashtable allPlayers = new Hashtable();
            foreach (Actor other in room.Actors.Values)
            {
                allPlayers[other.Nr] = other.Properties;
            }
            Respond(connection, request.OperationCode, Err.Ok, null, new Dictionary<byte, object>
            {
                { Param.ActorNr, actor.Nr },
                { Param.GameProperties, room.AllProperties() },
                { Param.PlayerProperties, allPlayers },
                { Param.RoomName, room.Name }
            });

            Dictionary<byte, object> join = new Dictionary<byte, object>
            {
                { Param.ActorNr, actor.Nr },
                { Param.ActorList, room.ActorList },
                { Param.PlayerProperties, actor.Properties }
            };
            foreach (Actor member in room.Actors.Values.ToList())
            {
                SendEvent(member.Connection, Ev.Join, join);
            }
            foreach (CachedEvent cached in room.Cache.ToList())
            {
                Dictionary<byte, object> parameters = new Dictionary<byte, object> { { Param.ActorNr, cached.ActorNr } };
                if (cached.Data != null)
                {
                    parameters[Param.Data] = cached.Data;
                }
                SendEvent(connection, cached.Code, parameters);
            }
            LobbyUpdate(room, false);
        }

        private void HandleRaiseEvent(Connection connection, OperationRequest request, Dictionary<byte, object> p)
        {
            ServerRoom room = connection.Room;
            if (room == null)
            {
                Respond(connection, request.OperationCode, Err.OperationNotAllowedInCurrentState, "Not in a room.", null);
                return;
            }
            byte code = p.ContainsKey(Param.Code) ? Convert.ToByte(p[Param.Code]) : (byte)0;
            object data = p.ContainsKey(Param.Data) ? p[Param.Data] : null;
            byte cache = p.ContainsKey(Param.Cache) ? Convert.ToByte(p[Param.Cache]) : CacheDoNotCache;
            int sender = connection.Actor.Nr;

            if (cache == CacheRemoveFromRoomCache)
            {
                // Only the sender's own cached events are matched, and event data is never
                // compared. Photon's server can take the senders to match from the actor list and
                // can also filter by event content.
                room.Cache.RemoveAll(c => (code == 0 || c.Code == code) && c.ActorNr == sender);
                return;
            }
            if (cache == CacheRemoveFromRoomCacheForActorsLeft)
            {
                room.Cache.RemoveAll(c => !room.Actors.ContainsKey(c.ActorNr) && c.ActorNr != 0);
                return;
            }
            // Only the two room-cache modes store events here. MergeCache, ReplaceCache and
            // RemoveCache fall through to a plain send, whereas Photon's server keeps a per-actor
            // event cache for them.
            if (cache == CacheAddToRoomCache)
            {
                room.Cache.Add(new CachedEvent { ActorNr = sender, Code = code, Data = data });
            }
            else if (cache == CacheAddToRoomCacheGlobal)
            {
                room.Cache.Add(new CachedEvent { ActorNr = 0, Code = code, Data = data });
            }

            IEnumerable<Actor> targets;
            if (p.ContainsKey(Param.ActorList) && p[Param.ActorList] is int[])
            {
                int[] actorList = (int[])p[Param.ActorList];
                targets = room.Actors.Values.Where(a => actorList.Contains(a.Nr));
            }
            else
            {
                byte group = p.ContainsKey(Param.ReceiverGroup) ? Convert.ToByte(p[Param.ReceiverGroup]) : ReceiverOthers;
                if (group == ReceiverAll)
                {
                    targets = room.Actors.Values;
                }
                else if (group == ReceiverMasterClient)
                {
                    targets = room.Actors.Values.Where(a => a.Nr == room.MasterClientId);
                }
                else
                {
                    targets = room.Actors.Values.Where(a => a.Nr != sender);
                }
            }
            Dictionary<byte, object> parameters = new Dictionary<byte, object> { { Param.ActorNr, sender } };
            if (data != null)
            {
                parameters[Param.Data] = data;
            }
            foreach (Actor target in targets.ToList())
            {
                SendEvent(target.Connection, code, parameters);
            }
        }

        private void HandleSetProperties(Connection connection, OperationRequest request, Dictionary<byte, object> p)
        {
            ServerRoom room = connection.Room;
            Hashtable properties = p.ContainsKey(Param.Properties) ? p[Param.Properties] as Hashtable : null;
            if (room == null || properties == null)
            {
                Respond(connection, request.OperationCode, Err.OperationNotAllowedInCurrentState, room == null ? "Not in a room." : "No properties.", null);
                return;
            }
            // Expected values for check-and-swap are never read, so the properties are always
            // written. Photon's server compares them first and refuses the change when they
            // differ.
            int targetActor = p.ContainsKey(Param.ActorNr) ? Convert.ToInt32(p[Param.ActorNr]) : 0;
            if (targetActor > 0)
            {
                Actor actor;
                if (!room.Actors.TryGetValue(targetActor, out actor))
                {
                    Respond(connection, request.OperationCode, Err.OperationNotAllowedInCurrentState, "No actor " + targetActor + " in the room.", null);
                    return;
                }
                actor.Properties.Merge(properties);
                actor.Properties.StripKeysWithNullValues();
            }
            else
            {
                ApplyRoomProperties(room, properties);
                LobbyUpdate(room, false);
            }
            Respond(connection, request.OperationCode, Err.Ok, null, null);

            bool broadcast = p.ContainsKey(Param.Broadcast) && IsTrue(p[Param.Broadcast]);
            if (broadcast)
            {
                Dictionary<byte, object> changed = new Dictionary<byte, object>
                {
                    { Param.TargetActorNr, targetActor },
                    { Param.Properties, properties },
                    { Param.ActorNr, connection.Actor.Nr }
                };
                foreach (Actor other in room.Actors.Values.Where(a => a != connection.Actor).ToList())
                {
                    SendEvent(other.Connection, Ev.PropertiesChanged, changed);
                }
            }
        }

        private void HandleGetProperties(Connection connection, OperationRequest request)
        {
            ServerRoom room = connection.Room;
            if (room == null)
            {
                Respond(connection, request.OperationCode, Err.OperationNotAllowedInCurrentState, "Not in a room.", null);
                return;
            }
            Hashtable players = new Hashtable();
            foreach (Actor actor in room.Actors.Values)
            {
                players[actor.Nr] = actor.Properties;
            }
            Respond(connection, request.OperationCode, Err.Ok, null, new Dictionary<byte, object>
            {
                { Param.GameProperties, room.AllProperties() },
                { Param.PlayerProperties, players }
            });
        }

        private void HandleFindFriends(Connection connection, OperationRequest request, Dictionary<byte, object> p)
        {
            string[] friends = p.ContainsKey(Param.FindFriendsRequestList) ? p[Param.FindFriendsRequestList] as string[] : null;
            if (friends == null)
            {
                Respond(connection, request.OperationCode, Err.OperationNotAllowedInCurrentState, "No friend list.", null);
                return;
            }
            bool[] online = new bool[friends.Length];
            string[] roomIds = new string[friends.Length];
            for (int i = 0; i < friends.Length; i++)
            {
                List<Connection> ofUser = connections.Where(c => !c.Closed && c.UserId != null && c.UserId == friends[i]).ToList();
                online[i] = ofUser.Count > 0;
                Connection inRoom = ofUser.FirstOrDefault(c => c.Room != null);
                roomIds[i] = inRoom != null ? inRoom.Room.Name : string.Empty;
            }
            Respond(connection, request.OperationCode, Err.Ok, null, new Dictionary<byte, object>
            {
                { Param.FindFriendsResponseOnlineList, online },
                { Param.FindFriendsResponseRoomIdList, roomIds }
            });
        }

        private void Close(Connection connection)
        {
            lock (sync)
            {
                if (connection.Closed)
                {
                    return;
                }
                connection.Closed = true;
                if (connection.Room != null)
                {
                    RemoveActor(connection);
                }
                connections.Remove(connection);
            }
        }

        /// <summary>Takes the actor out of its room, tells the others, and drops the room when it is empty.</summary>
        private void RemoveActor(Connection connection)
        {
            ServerRoom room = connection.Room;
            Actor actor = connection.Actor;
            connection.Room = null;
            connection.Actor = null;
            room.Actors.Remove(actor.Nr);
            if (room.CleanupCacheOnLeave)
            {
                room.Cache.RemoveAll(c => c.ActorNr == actor.Nr);
            }
            if (room.Actors.Count == 0)
            {
                rooms.Remove(room);
                LobbyUpdate(room, true);
                return;
            }
            Dictionary<byte, object> leave = new Dictionary<byte, object>
            {
                { Param.ActorNr, actor.Nr },
                { Param.ActorList, room.ActorList },
                { Param.MasterClientId, room.MasterClientId }
            };
            foreach (Actor other in room.Actors.Values.ToList())
            {
                SendEvent(other.Connection, Ev.Leave, leave);
            }
            LobbyUpdate(room, false);
        }

        private void ApplyRoomProperties(ServerRoom room, Hashtable properties)
        {
            if (properties == null)
            {
                return;
            }
            foreach (DictionaryEntry entry in properties)
            {
                if (entry.Key is byte)
                {
                    byte key = (byte)entry.Key;
                    if (key == Key.MaxPlayers)
                    {
                        room.MaxPlayers = Convert.ToByte(entry.Value);
                        continue;
                    }
                    if (key == Key.IsOpen)
                    {
                        room.IsOpen = IsTrue(entry.Value);
                        continue;
                    }
                    if (key == Key.IsVisible)
                    {
                        room.IsVisible = IsTrue(entry.Value);
                        continue;
                    }
                    if (key == Key.PropsListedInLobby)
                    {
                        IEnumerable listed = entry.Value as IEnumerable;
                        room.PropsListedInLobby = listed == null ? null : listed.Cast<object>().ToArray();
                        continue;
                    }
                    if (key == Key.CleanupCacheOnLeave)
                    {
                        room.CleanupCacheOnLeave = IsTrue(entry.Value);
                        continue;
                    }
                }
                if (entry.Value == null)
                {
                    room.Properties.Remove(entry.Key);
                }
                else
                {
                    room.Properties[entry.Key] = entry.Value;
                }
            }
        }

        private void LobbyUpdate(ServerRoom room, bool removed)
        {
            Hashtable entry;
            if (removed || !room.IsVisible)
            {
                entry = new Hashtable();
                entry[Key.Removed] = true;
            }
            else
            {
                entry = room.LobbyProperties();
            }
            Hashtable list = new Hashtable();
            list[room.Name] = entry;
            foreach (Connection connection in connections.Where(c => c.InLobby && !c.Closed).ToList())
            {
                SendEvent(connection, Ev.GameListUpdate, new Dictionary<byte, object> { { Param.GameList, list } });
            }
        }

        /// <summary>An open, visible, not full room whose properties equal every expected one; chosen by the matchmaking mode.</summary>
        private ServerRoom FindRandomRoom(Dictionary<byte, object> p)
        {
            Hashtable expected = p.ContainsKey(Param.GameProperties) ? p[Param.GameProperties] as Hashtable : null;
            List<ServerRoom> candidates = rooms.Where(r => r.IsOpen && r.IsVisible && !r.IsFull && Matches(r, expected)).ToList();
            if (candidates.Count == 0)
            {
                return null;
            }
            byte mode = p.ContainsKey(Param.MatchMakingType) ? Convert.ToByte(p[Param.MatchMakingType]) : (byte)0;
            if (mode == 2)
            {
                return candidates[random.Next(candidates.Count)];
            }
            if (mode == 1)
            {
                return candidates[(serialMatchIndex++) % candidates.Count];
            }
            return candidates[0];
        }

        private static bool Matches(ServerRoom room, Hashtable expected)
        {
            if (expected == null)
            {
                return true;
            }
            Hashtable all = room.AllProperties();
            foreach (DictionaryEntry entry in expected)
            {
                if (!all.ContainsKey(entry.Key) || !Equals(all[entry.Key], entry.Value))
                {
                    return false;
                }
            }
            return true;
        }

        private ServerRoom FindRoom(string name)
        {
            return name == null ? null : rooms.FirstOrDefault(r => r.Name == name);
        }

        private static short JoinError(ServerRoom room)
        {
            if (!room.IsOpen)
            {
                return Err.GameClosed;
            }
            if (room.IsFull)
            {
                return Err.GameFull;
            }
            return Err.Ok;
        }

        private static string ErrorText(short error)
        {
            switch (error)
            {
                case Err.GameClosed: return "Game closed";
                case Err.GameFull: return "Game full";
                case Err.GameDoesNotExist: return "Game does not exist";
            }
            return null;
        }

        private string NewRoomName()
        {
            return "room-" + (++roomCounter) + "-" + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        private static bool IsTrue(object value)
        {
            return value is bool && (bool)value;
        }

        private static void Respond(Connection connection, byte operationCode, short returnCode, string debugMessage, Dictionary<byte, object> parameters)
        {
            connection.Peer.EnqueueIncoming(new OperationResponse
            {
                OperationCode = operationCode,
                ReturnCode = returnCode,
                DebugMessage = debugMessage,
                Parameters = Protocol.CopyParameters(parameters)
            });
        }

        private static void SendEvent(Connection connection, byte code, Dictionary<byte, object> parameters)
        {
            if (connection.Closed)
            {
                return;
            }
            connection.Peer.EnqueueIncoming(new EventData { Code = code, Parameters = Protocol.CopyParameters(parameters) });
        }
    }
}
