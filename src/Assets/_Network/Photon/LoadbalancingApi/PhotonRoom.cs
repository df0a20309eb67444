using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;

namespace Assets._Network.Photon.LoadbalancingApi
{
    /// <summary>
    /// The room this client is in: its players by actor number, the master client and the
    /// properties. Setting IsOpen or IsVisible changes them on the server for everyone.
    /// </summary>
    public class PhotonRoom : RoomInfo
    {
        private readonly Dictionary<int, PhotonPlayer> players = new Dictionary<int, PhotonPlayer>();

        /// <summary>
        /// Raised after the properties of any player in the room changed.
        /// </summary>
        public event Action PlayerPropertiesChanged;

        /// <summary>
        /// Raised after the room's own properties changed.
        /// </summary>
        public event Action RoomPropertiesChanged;

        public PhotonRoom(string roomName, Hashtable properties)
            : base(roomName, properties)
        {
        }

        public LoadBalancingClient LoadBalancingClient { get; set; }

        public Dictionary<int, PhotonPlayer> Players
        {
            get { return players; }
        }

        public int MasterClientId { get; internal set; }

        public override int PlayerCount
        {
            get { return players.Count; }
        }

        public new bool IsOpen
        {
            get { return isOpen; }
            set
            {
                if (isOpen == value)
                    return;
                isOpen = value;
                SendRoomProperty(GamePropertyKey.IsOpen, value);
            }
        }

        public new bool IsVisible
        {
            get { return isVisible; }
            set
            {
                if (isVisible == value)
                    return;
                isVisible = value;
                SendRoomProperty(GamePropertyKey.IsVisible, value);
            }
        }

        /// <summary>
        /// Caches the given custom properties and sends them to the server, which passes them on to
        /// the other players.
        /// </summary>
        public void SetCustomProperties(Hashtable propertiesToSet)
        {
            Hashtable customProps = propertiesToSet.StripToStringKeys();
            // Cached as the other players receive it: written and read the way sending does.
            CustomProperties.Merge((Hashtable)Protocol.Deserialize(Protocol.Serialize(customProps)));
            CustomProperties.StripKeysWithNullValues();
            if (LoadBalancingClient != null)
                LoadBalancingClient.loadBalancingPeer.OpSetCustomPropertiesOfRoom(customProps);
            OnRoomPropertiesChanged();
        }

        public PhotonPlayer GetPlayer(int id)
        {
            PhotonPlayer player;
            players.TryGetValue(id, out player);
            return player;
        }

        internal void StorePlayer(PhotonPlayer player)
        {
            players[player.ID] = player;
            player.RoomReference = this;
        }

        internal void RemovePlayer(int id)
        {
            players.Remove(id);
        }

        internal void OnPlayerPropertiesChanged()
        {
            var handler = PlayerPropertiesChanged;
            if (handler != null)
                handler();
        }

        internal void OnRoomPropertiesChanged()
        {
            var handler = RoomPropertiesChanged;
            if (handler != null)
                handler();
        }

        private void SendRoomProperty(byte key, object value)
        {
            if (LoadBalancingClient != null)
                LoadBalancingClient.loadBalancingPeer.OpSetPropertiesOfRoom(new Hashtable { { key, value } });
        }
    }
}
