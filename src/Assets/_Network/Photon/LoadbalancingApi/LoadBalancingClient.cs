/*
 * Drives a connection through master server, lobby and game server as a state machine kept in
 * State. Connect and authentication bring the client to the master and into the lobby, whose
 * room-list events fill RoomInfoList. A create or join is first sent to the master; its answer
 * names a game server, and the client disconnects and reconnects there, replaying the remembered
 * request with the local player's properties. Leaving the room disconnects from the game server
 * and reconnects to the master. Peer callbacks (status, operation responses, events) arrive
 * through Service and move the state on.
 */
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Assets._Network.Codes;

namespace Assets._Network.Photon.LoadbalancingApi
{
    /// <summary>
    /// Client of the Photon LoadBalancing servers. It connects to the master server, joins the
    /// lobby (which keeps the room list up to date), and for creating or joining a room goes to the
    /// game server the master names; leaving the room brings it back to the master. Call Service()
    /// every frame: answers and events are handled there.
    /// </summary>
    public class LoadBalancingClient : IPhotonPeerListener
    {
        /// <summary>
        /// This client is the peer's listener, so the status, operation-response and event
        /// callbacks below are called on it.
        /// </summary>
        public LoadBalancingPeer loadBalancingPeer;

        public string AppId = "moba";
        public string AppVersion = "1.0";
        public string MasterServerAddress;
        public string GameServerAddress { get; protected set; }
        public string UserId;

        private ClientState state = ClientState.Uninitialized;
        /// <summary>
        /// The join type, room name, createIfNotExists and createParams are remembered at the
        /// master so the same request can be repeated on the game server after the hop.
        /// </summary>
        private JoinType lastJoinType;
        private string roomToJoin;
        private bool createIfNotExists;
        private CreateRoomParams createParams;
        /// <summary>
        /// When set, a disconnect from the game server reconnects to the master instead of ending
        /// in Disconnected.
        /// </summary>
        private bool returnToMaster = true;
        /// <summary>
        /// Set by OpSetPropertiesOfActor; Service raises the room's player-properties event
        /// afterwards and clears it.
        /// </summary>
        private bool propertiesChangedHere;

        /// <summary>
        /// The arguments of OpCreateRoom, kept for the second CreateRoom sent to the game server.
        /// </summary>
        private class CreateRoomParams
        {
            public bool IsVisible;
            public bool IsOpen;
            public byte MaxPlayers;
            public Hashtable CustomRoomProperties;
            public string[] PropsListedInLobby;
        }

        public LoadBalancingClient()
        {
            loadBalancingPeer = new LoadBalancingPeer(this, ConnectionProtocol.Udp);
            RoomInfoList = new Dictionary<string, RoomInfo>();
            // Actor number -1 marks the local player as outside any room; leaving a room sets it
            // back to -1.
            LocalPlayer = CreatePlayer(string.Empty, -1, true, null);
        }

        public ClientState State
        {
            get { return state; }
            protected set { state = value; }
        }

        public DisconnectCause DisconnectedCause { get; protected set; }

        public bool IsConnected
        {
            get { return loadBalancingPeer.PeerState == PeerStateValue.Connected; }
        }

        public bool IsInRoom
        {
            get { return State == ClientState.Joined && CurrentRoom != null; }
        }

        public PhotonPlayer LocalPlayer { get; protected set; }

        public PhotonRoom CurrentRoom { get; protected set; }

        public Dictionary<string, RoomInfo> RoomInfoList { get; private set; }

        public string PlayerName
        {
            get { return LocalPlayer.Name; }
            set { LocalPlayer.Name = value; }
        }

        public int ServerTimeInMilliSeconds
        {
            get { return loadBalancingPeer.ServerTimeInMilliSeconds; }
        }

        public bool Connect()
        {
            // Cleared so that a later OnDisconnected reports only what happened on this
            // connection.
            DisconnectedCause = DisconnectCause.None;
            if (loadBalancingPeer.Connect(MasterServerAddress, AppId))
            {
                // The state changes only when the peer accepted the connect call.
                State = ClientState.ConnectingToMasterserver;
                return true;
            }
            return false;
        }

        public void Disconnect()
        {
            if (State != ClientState.Disconnected)
            {
                // The Disconnecting state sends the coming Disconnect status into the final branch
                // of OnStatusChanged, which ends in Disconnected and OnDisconnected.
                State = ClientState.Disconnecting;
                loadBalancingPeer.Disconnect();
            }
        }

        public void Service()
        {
            loadBalancingPeer.Service();
            // Runs after the peer's Service, so a change made locally through
            // OpSetPropertiesOfActor is announced on the next Service call, not inside the call
            // that made it.
            if (propertiesChangedHere)
            {
                propertiesChangedHere = false;
                if (CurrentRoom != null)
                    CurrentRoom.OnPlayerPropertiesChanged();
            }
        }

        /// <summary>
        /// Creates a room on the master, which sends this client on to the game server. False when
        /// the client is not on the master.
        /// </summary>
        public bool OpCreateRoom(string roomName, bool isVisible, bool isOpen, byte maxPlayers, Hashtable customRoomProperties, string[] propsListedInLobby)
        {
            // Create and join requests go to the master; on the game server or while switching
            // they are refused.
            if (!IsOnMaster)
                return false;
            lastJoinType = JoinType.CreateRoom;
            roomToJoin = roomName;
            createParams = new CreateRoomParams
            {
                IsVisible = isVisible,
                IsOpen = isOpen,
                MaxPlayers = maxPlayers,
                CustomRoomProperties = customRoomProperties,
                PropsListedInLobby = propsListedInLobby
            };
            // Actor properties are null here; the local player's properties go along only with the
            // repeated request on the game server.
            return loadBalancingPeer.OpCreateRoom(roomName, isVisible, isOpen, maxPlayers, customRoomProperties, propsListedInLobby, null);
        }

        /// <summary>
        /// Joins a room by name through the master. False when the client is not on the master.
        /// </summary>
        public bool OpJoinRoom(string roomName, bool createIfNotExists)
        {
            if (!IsOnMaster)
                return false;
            lastJoinType = JoinType.JoinRoom;
            roomToJoin = roomName;
            this.createIfNotExists = createIfNotExists;
            return loadBalancingPeer.OpJoinRoom(roomName, null, createIfNotExists);
        }

        /// <summary>
        /// Joins a room on the given game server directly, without asking the master (used to get
        /// back into a match).
        /// </summary>
        public bool OpJoinRoomOnGameServer(string gameServerAddress, string roomName)
        {
            lastJoinType = JoinType.JoinRoom;
            roomToJoin = roomName;
            createIfNotExists = false;
            GameServerAddress = gameServerAddress;
            // Without a connection the client connects straight to the given game server.
            if (State == ClientState.Disconnected || State == ClientState.Uninitialized)
            {
                return ConnectToGameServer();
            }
            // Otherwise the current connection is dropped first; this state makes the Disconnect
            // status connect to GameServerAddress.
            State = ClientState.DisconnectingFromMasterserver;
            loadBalancingPeer.Disconnect();
            return true;
        }

        public bool OpLeaveRoom()
        {
            if (!IsInRoom)
                return false;
            // Leaving plus returnToMaster: the Leave response calls LeftRoom, which disconnects
            // from the game server, and that disconnect reconnects to the master.
            State = ClientState.Leaving;
            returnToMaster = true;
            return loadBalancingPeer.OpLeave();
        }

        public bool OpRaiseEvent(byte eventCode, object customEventContent, bool sendReliable, byte channelId, int[] targetActors, ReceiverGroup receivers)
        {
            return OpRaiseEvent(eventCode, customEventContent, sendReliable, channelId, targetActors, receivers, EventCaching.DoNotCache);
        }

        /// <summary>
        /// Raises the event; a cached one also reaches the players who join the room later.
        /// </summary>
        public bool OpRaiseEvent(byte eventCode, object customEventContent, bool sendReliable, byte channelId, int[] targetActors, ReceiverGroup receivers, EventCaching cache)
        {
            if (!IsInRoom)
                return false;
            return loadBalancingPeer.OpRaiseEvent(eventCode, customEventContent, sendReliable, channelId, targetActors, receivers, cache);
        }

        /// <summary>
        /// Sets properties of an actor in the room: applied here at once, and on the server, which
        /// passes them on to the other players. The room here raises PlayerPropertiesChanged at the
        /// next Service, as the others' rooms do when the change reaches them.
        /// </summary>
        public bool OpSetPropertiesOfActor(int actorNr, Hashtable actorProperties)
        {
            if (!IsInRoom)
                return false;
            // An actor not in the local room is not updated here, but the request still goes to
            // the server.
            PhotonPlayer target = CurrentRoom.GetPlayer(actorNr);
            if (target != null)
            {
                // Applied as the other players receive it: written and read the way sending does.
                target.CacheProperties(Protocol.Deserialize(Protocol.Serialize(actorProperties)) as Hashtable);
            }
            propertiesChangedHere = true;
            return loadBalancingPeer.OpSetPropertiesOfActor(actorNr, actorProperties);
        }

        private bool IsOnMaster
        {
            // Both the plain master connection and the lobby count as being on the master.
            get { return State == ClientState.JoinedLobby || State == ClientState.ConnectedToMaster; }
        }

        /// <summary>
        /// Makes the player object for an actor. Subclasses return their own player type.
        /// </summary>
        protected internal virtual PhotonPlayer CreatePlayer(string actorName, int actorNumber, bool isLocal, Hashtable actorProperties)
        {
            // Also called from this class's constructor, so an override runs before a subclass's
            // own constructor body has set its fields.
            return new PhotonPlayer(actorName, actorNumber, isLocal, actorProperties);
        }

        protected virtual void ChangeLocalID(int newID)
        {
            LocalPlayer.ChangeLocalID(newID);
        }

        private bool ConnectToGameServer()
        {
            // Used for the hop after leaving the master and for a direct rejoin; the Connect
            // status then authenticates on the game server.
            if (loadBalancingPeer.Connect(GameServerAddress, AppId))
            {
                State = ClientState.ConnectingToGameserver;
                return true;
            }
            return false;
        }

        #region Callbacks for subclasses

        protected virtual void OnJoinedRoom()
        {
        }

        protected virtual void OnJoinRoomFailed(short returnCode, string message)
        {
        }

        protected virtual void OnLeftRoom()
        {
        }

        protected virtual void OnPlayerJoined(PhotonPlayer player)
        {
        }

        protected virtual void OnPlayerLeft(PhotonPlayer player)
        {
        }

        protected virtual void OnRoomListUpdated()
        {
        }

        protected virtual void OnDisconnected(DisconnectCause cause)
        {
        }

        /// <summary>
        /// Events other than the server's own (join, leave, properties, room lists).
        /// </summary>
        protected virtual void OnCustomEvent(byte eventCode, object content, int senderActorNr)
        {
        }

        #endregion

        #region IPhotonPeerListener

        /// <summary>
        /// Maps the peer's debug levels to Unity's error, warning and plain logs.
        /// </summary>
        public virtual void DebugReturn(DebugLevel level, string message)
        {
            if (level == DebugLevel.ERROR)
                UnityEngine.Debug.LogError(message);
            else if (level == DebugLevel.WARNING)
                UnityEngine.Debug.LogWarning(message);
            else
                UnityEngine.Debug.Log(message);
        }

        public virtual void OnOperationResponse(OperationResponse operationResponse)
        {
            switch (operationResponse.OperationCode)
            {
                case OperationCode.Authenticate:
                    // The cause is set before Disconnect, so OnDisconnected reports the failed
                    // authentication.
                    if (operationResponse.ReturnCode != 0)
                    {
                        DisconnectedCause = DisconnectCause.InvalidAuthentication;
                        Disconnect();
                        break;
                    }
                    // The same authenticate answer comes from both servers; the state tells which
                    // one this is.
                    if (State == ClientState.ConnectingToGameserver)
                    {
                        State = ClientState.Joining;
                        if (lastJoinType == JoinType.CreateRoom)
                        {
                            // Repeats the request made at the master, now sending the local
                            // player's properties.
                            loadBalancingPeer.OpCreateRoom(roomToJoin, createParams.IsVisible, createParams.IsOpen, createParams.MaxPlayers, createParams.CustomRoomProperties, createParams.PropsListedInLobby, LocalPlayer.AllProperties);
                        }
                        else
                        {
                            loadBalancingPeer.OpJoinRoom(roomToJoin, LocalPlayer.AllProperties, createIfNotExists);
                        }
                    }
                    else
                    {
                        State = ClientState.ConnectedToMaster;
                        // Joining the lobby is what makes the master send room-list events.
                        loadBalancingPeer.OpJoinLobby();
                    }
                    break;

                case OperationCode.JoinLobby:
                    if (operationResponse.ReturnCode == 0)
                        State = ClientState.JoinedLobby;
                    break;

                case OperationCode.CreateGame:
                case OperationCode.JoinGame:
                case OperationCode.JoinRandomGame:
                    // In Joining the answer comes from the game server; any other state means it
                    // is the master's answer.
                    if (State == ClientState.Joining)
                    {
                        HandleGameServerJoin(operationResponse);
                    }
                    else if (operationResponse.ReturnCode != 0)
                    {
                        OnJoinRoomFailed(operationResponse.ReturnCode, operationResponse.DebugMessage);
                    }
                    else
                    {
                        // A successful master answer carries the game server address; a room name
                        // in it replaces the requested one, otherwise the requested name stays.
                        GameServerAddress = (string)operationResponse[ParameterCode.Address];
                        string roomName = operationResponse[ParameterCode.RoomName] as string;
                        if (!string.IsNullOrEmpty(roomName))
                            roomToJoin = roomName;
                        // This state makes the coming Disconnect status connect to the game
                        // server.
                        State = ClientState.DisconnectingFromMasterserver;
                        loadBalancingPeer.Disconnect();
                    }
                    break;

                case OperationCode.Leave:
                    LeftRoom();
                    break;
            }
        }

        private void HandleGameServerJoin(OperationResponse operationResponse)
        {
            // A refused join is reported, then the client disconnects from the game server and
            // goes back to the master.
            if (operationResponse.ReturnCode != 0)
            {
                OnJoinRoomFailed(operationResponse.ReturnCode, operationResponse.DebugMessage);
                State = ClientState.DisconnectingFromGameserver;
                returnToMaster = true;
                loadBalancingPeer.Disconnect();
                return;
            }

            string roomName = (string)operationResponse[ParameterCode.RoomName];
            CurrentRoom = new PhotonRoom(roomName, operationResponse[ParameterCode.GameProperties] as Hashtable);
            CurrentRoom.LoadBalancingClient = this;

            // The local player gets the server-assigned actor number before it is stored in the
            // room.
            ChangeLocalID((int)operationResponse[ParameterCode.ActorNr]);
            LocalPlayer.LoadBalancingClient = this;
            CurrentRoom.StorePlayer(LocalPlayer);

            Hashtable actors = operationResponse[ParameterCode.PlayerProperties] as Hashtable;
            if (actors != null)
            {
                foreach (var entry in actors)
                {
                    int actorNr = (int)entry.Key;
                    // The local actor is already stored and is not added a second time.
                    if (actorNr == LocalPlayer.ID)
                        continue;
                    AddRemotePlayer(actorNr, entry.Value as Hashtable);
                }
            }
            // The lowest actor number becomes master client, e.g. actors 3, 5 and 7 give 3.
            CurrentRoom.MasterClientId = LowestActorNr();
            State = ClientState.Joined;
            OnJoinedRoom();
        }

        private PhotonPlayer AddRemotePlayer(int actorNr, Hashtable properties)
        {
            string actorName = properties != null ? properties[ActorProperties.PlayerName] as string : null;
            PhotonPlayer player = CreatePlayer(actorName ?? string.Empty, actorNr, false, properties);
            player.LoadBalancingClient = this;
            CurrentRoom.StorePlayer(player);
            return player;
        }

        private int LowestActorNr()
        {
            int lowest = int.MaxValue;
            foreach (int id in CurrentRoom.Players.Keys)
            {
                if (id < lowest)
                    lowest = id;
            }
            // An empty player list gives 0.
            return lowest == int.MaxValue ? 0 : lowest;
        }

        private void LeftRoom()
        {
            // Guards against a second OnLeftRoom: after the Leave response clears the room, the
            // following Disconnect status finds no room.
            if (CurrentRoom == null)
                return;
            CurrentRoom = null;
            ChangeLocalID(-1);
            OnLeftRoom();
            // Only a leave started by OpLeaveRoom disconnects from the game server here.
            if (State == ClientState.Leaving)
            {
                State = ClientState.DisconnectingFromGameserver;
                loadBalancingPeer.Disconnect();
            }
        }

        public virtual void OnStatusChanged(StatusCode statusCode)
        {
            switch (statusCode)
            {
                case StatusCode.Connect:
                    // Once connected, authentication follows on either server; at the master the
                    // state is set to ConnectingToMasterserver.
                    if (State == ClientState.ConnectingToGameserver)
                    {
                        loadBalancingPeer.OpAuthenticate(AppId, AppVersion, UserId);
                    }
                    else
                    {
                        State = ClientState.ConnectingToMasterserver;
                        loadBalancingPeer.OpAuthenticate(AppId, AppVersion, UserId);
                    }
                    break;

                case StatusCode.Disconnect:
                    // The room list is dropped on every disconnect, including the hop from master
                    // to game server.
                    RoomInfoList.Clear();
                    if (State == ClientState.DisconnectingFromMasterserver)
                    {
                        ConnectToGameServer();
                    }
                    else if (State == ClientState.DisconnectingFromGameserver && returnToMaster)
                    {
                        CurrentRoom = null;
                        Connect();
                    }
                    else
                    {
                        // Any other disconnect is final: the room is dropped, OnLeftRoom is raised
                        // when one was joined, and OnDisconnected gets the recorded cause.
                        bool wasInRoom = CurrentRoom != null;
                        CurrentRoom = null;
                        State = ClientState.Disconnected;
                        if (wasInRoom)
                        {
                            ChangeLocalID(-1);
                            OnLeftRoom();
                        }
                        OnDisconnected(DisconnectedCause);
                    }
                    break;

                // These statuses only record the cause; OnDisconnected reports it when the
                // Disconnect status is handled.
                case StatusCode.DisconnectByServer:
                    DisconnectedCause = DisconnectCause.DisconnectByServer;
                    break;
                case StatusCode.DisconnectByServerUserLimit:
                    DisconnectedCause = DisconnectCause.DisconnectByServerUserLimit;
                    break;
                case StatusCode.TimeoutDisconnect:
                    DisconnectedCause = DisconnectCause.TimeoutDisconnect;
                    break;
                case StatusCode.ExceptionOnConnect:
                    DisconnectedCause = DisconnectCause.ExceptionOnConnect;
                    break;
                case StatusCode.Exception:
                case StatusCode.ExceptionOnReceive:
                    DisconnectedCause = DisconnectCause.Exception;
                    break;
            }
        }

        public virtual void OnEvent(EventData photonEvent)
        {
            // Events without an actor number are handled as coming from actor 0.
            int actorNr = photonEvent[ParameterCode.ActorNr] != null ? (int)photonEvent[ParameterCode.ActorNr] : 0;

            switch (photonEvent.Code)
            {
                case EventCode.GameList:
                case EventCode.GameListUpdate:
                    // GameList replaces the whole list; GameListUpdate only changes it, dropping
                    // rooms marked as removed and adding or replacing the others.
                    if (photonEvent.Code == EventCode.GameList)
                        RoomInfoList.Clear();
                    Hashtable games = photonEvent[ParameterCode.GameList] as Hashtable;
                    if (games != null)
                    {
                        foreach (var entry in games)
                        {
                            string roomName = (string)entry.Key;
                            RoomInfo info = new RoomInfo(roomName, entry.Value as Hashtable);
                            if (info.removedFromList)
                                RoomInfoList.Remove(roomName);
                            else
                                RoomInfoList[roomName] = info;
                        }
                    }
                    OnRoomListUpdated();
                    break;

                case EventCode.Join:
                    if (CurrentRoom == null)
                        break;
                    // The local player's own join and actors already stored are ignored.
                    if (actorNr != LocalPlayer.ID && CurrentRoom.GetPlayer(actorNr) == null)
                    {
                        PhotonPlayer joined = AddRemotePlayer(actorNr, photonEvent[ParameterCode.PlayerProperties] as Hashtable);
                        CurrentRoom.MasterClientId = LowestActorNr();
                        OnPlayerJoined(joined);
                    }
                    break;

                case EventCode.Leave:
                    if (CurrentRoom == null)
                        break;
                    PhotonPlayer left = CurrentRoom.GetPlayer(actorNr);
                    CurrentRoom.RemovePlayer(actorNr);
                    // A master client named by the server wins; otherwise the lowest remaining
                    // actor number is taken.
                    if (photonEvent[ParameterCode.MasterClientId] != null)
                        CurrentRoom.MasterClientId = (int)photonEvent[ParameterCode.MasterClientId];
                    else
                        CurrentRoom.MasterClientId = LowestActorNr();
                    if (left != null)
                        OnPlayerLeft(left);
                    break;

                case EventCode.PropertiesChanged:
                    if (CurrentRoom == null)
                        break;
                    int targetActorNr = photonEvent[ParameterCode.TargetActorNr] != null ? (int)photonEvent[ParameterCode.TargetActorNr] : 0;
                    Hashtable properties = photonEvent[ParameterCode.Properties] as Hashtable;
                    // A target actor number above 0 means player properties; 0 or a missing number
                    // means room properties.
                    if (targetActorNr > 0)
                    {
                        PhotonPlayer target = CurrentRoom.GetPlayer(targetActorNr);
                        if (target != null)
                            target.CacheProperties(properties);
                        CurrentRoom.OnPlayerPropertiesChanged();
                    }
                    else
                    {
                        CurrentRoom.CacheProperties(properties);
                        CurrentRoom.OnRoomPropertiesChanged();
                    }
                    break;

                // Application statistics are ignored.
                case EventCode.AppStats:
                    break;

                default:
                    // Any other code is a game event; its content is the Data parameter.
                    OnCustomEvent(photonEvent.Code, photonEvent[ParameterCode.Data], actorNr);
                    break;
            }
        }

        #endregion
    }
}
