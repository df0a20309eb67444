/*
 * Adapts the Photon load-balancing client to the game: room members are built through CreatePlayer
 * as the game's Player type, and the base client's room and connection callbacks are turned into
 * public events. Callers subscribe to these events to learn of joins, leaves, failed joins,
 * disconnects and custom events. GetPlayer and LocalPlayer hand back the Player objects that
 * CreatePlayer built.
 */
using System;
using Assets._Network.Photon.LoadbalancingApi;
using ExitGames.Client.Photon;

namespace Assets._Network.Photon
{
    /// <summary>
    /// The game's Photon client: its players are Assets._Network.Photon.Player, and it reports
    /// joins, leaves, failed joins and the game's own events to whoever listens.
    /// </summary>
    public class PhotonGame : LoadBalancingClient
    {
        /// <summary>
        /// Event code, sender actor number and content of a game event.
        /// </summary>
        public delegate void GameEventHandler(byte eventCode, object content, int senderActorNr);

        public event EventHandler<PlayerLeftJoinEventArgs> PlayerJoinEvent;
        public event EventHandler<PlayerLeftJoinEventArgs> PlayerLeftEvent;
        public event Action onJoinToRoomFailed;
        public event Action<short> onJoinRoomError;
        public event Action onJoinedRoom;
        public event Action onLeftRoom;
        public event Action<DisconnectCause> onDisconnected;
        public event GameEventHandler onGameEvent;

        public PhotonGame(string masterServerAddress, string playerName)
        {
            MasterServerAddress = masterServerAddress;
            PlayerName = playerName;
            // LocalPlayer here is the casting property below, so the base client's local player
            // must already be a Player when this body runs, or the cast throws.
            LocalPlayer.Name = playerName;
        }

        public PhotonRoom currentPhotonRoom
        {
            get { return CurrentRoom; }
        }

        public new Player LocalPlayer
        {
            get { return (Player)base.LocalPlayer; }
        }

        /// <summary>
        /// The player with the given actor number in the current room, or null.
        /// </summary>
        public Player GetPlayer(int actorNr)
        {
            // No room gives null; the as cast also gives null instead of throwing when the lookup
            // finds nothing that is a Player.
            return CurrentRoom == null ? null : CurrentRoom.GetPlayer(actorNr) as Player;
        }

        protected internal override PhotonPlayer CreatePlayer(string actorName, int actorNumber, bool isLocal, Hashtable actorProperties)
        {
            // Properties sent with the actor select the constructor that takes them; without them
            // the three-argument constructor is used.
            return actorProperties == null
                ? new Player(actorName, actorNumber, isLocal)
                : new Player(actorName, actorNumber, isLocal, actorProperties);
        }

        protected override void ChangeLocalID(int newID)
        {
            LocalPlayer.ChangeLocalID(newID);
        }

        protected override void OnJoinedRoom()
        {
            // Each callback raises its event only when a listener is attached, since invoking an
            // event with no listeners would throw.
            if (onJoinedRoom != null)
                onJoinedRoom();
        }

        protected override void OnJoinRoomFailed(short returnCode, string message)
        {
            // The cast to ErrorCode lets the log show the code's name. Listeners still get the raw
            // short, the code-carrying event first and then the plain failure event.
            UnityEngine.Debug.LogWarning("Joining room failed: " + (ErrorCode)returnCode + " " + message);
            if (onJoinRoomError != null)
                onJoinRoomError(returnCode);
            if (onJoinToRoomFailed != null)
                onJoinToRoomFailed();
        }

        protected override void OnLeftRoom()
        {
            if (onLeftRoom != null)
                onLeftRoom();
        }

        protected override void OnPlayerJoined(PhotonPlayer player)
        {
            // The cast to Player holds for players built by CreatePlayer.
            if (PlayerJoinEvent != null)
                PlayerJoinEvent(this, new PlayerLeftJoinEventArgs((Player)player));
        }

        protected override void OnPlayerLeft(PhotonPlayer player)
        {
            if (PlayerLeftEvent != null)
                PlayerLeftEvent(this, new PlayerLeftJoinEventArgs((Player)player));
        }

        protected override void OnDisconnected(DisconnectCause cause)
        {
            if (onDisconnected != null)
                onDisconnected(cause);
        }

        protected override void OnCustomEvent(byte eventCode, object content, int senderActorNr)
        {
            if (onGameEvent != null)
                onGameEvent(eventCode, content, senderActorNr);
        }
    }
}
