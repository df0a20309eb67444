using ExitGames.Client.Photon;

namespace Assets._Network.Photon.LoadbalancingApi
{
    /// <summary>
    /// An actor in a room: its number, name and properties. The local player's actor number is
    /// -1 until the server assigns one on joining.
    /// </summary>
    public class PhotonPlayer
    {
        private int actorID = -1;
        private string name;
        private Hashtable customProperties = new Hashtable();

        protected internal PhotonPlayer(string name, int actorID, bool isLocal)
        {
            this.name = name;
            this.actorID = actorID;
            IsLocal = isLocal;
        }

        protected internal PhotonPlayer(string name, int actorID, bool isLocal, Hashtable actorProperties)
            : this(name, actorID, isLocal)
        {
            CacheProperties(actorProperties);
        }

        public int ID
        {
            get { return actorID; }
        }

        public bool IsLocal { get; private set; }

        public string Name
        {
            get { return name; }
            set
            {
                if (!IsLocal || name == value)
                    return;
                name = value;
                if (LoadBalancingClient != null && LoadBalancingClient.State == ClientState.Joined)
                    LoadBalancingClient.OpSetPropertiesOfActor(ID, new Hashtable { { ActorProperties.PlayerName, name } });
            }
        }

        /// <summary>
        /// Key of the player in the loading progress table.
        /// </summary>
        public string FullName
        {
            get { return name; }
        }

        public Hashtable CustomProperties
        {
            get { return customProperties; }
        }

        /// <summary>
        /// The client this player belongs to. Set for players of the room the client is in.
        /// </summary>
        protected internal LoadBalancingClient LoadBalancingClient { get; set; }

        protected internal PhotonRoom RoomReference { get; set; }

        /// <summary>
        /// The room's master client: the actor with the lowest number.
        /// </summary>
        public bool IsMasterClient
        {
            get { return RoomReference != null && RoomReference.MasterClientId == ID; }
        }

        /// <summary>
        /// The first player after the master client: the one who leads the lobby among the other
        /// players.
        /// </summary>
        public bool IsSlaveMasterClient
        {
            get
            {
                if (RoomReference == null || IsMasterClient)
                    return false;
                int lowest = int.MaxValue;
                foreach (int id in RoomReference.Players.Keys)
                {
                    if (id != RoomReference.MasterClientId && id < lowest)
                        lowest = id;
                }
                return lowest == ID;
            }
        }

        public virtual Hashtable AllProperties
        {
            get
            {
                Hashtable allProperties = new Hashtable();
                allProperties.Merge(customProperties);
                allProperties[ActorProperties.PlayerName] = name;
                return allProperties;
            }
        }

        public virtual void CacheProperties(Hashtable properties)
        {
            if (properties == null || properties.Count == 0 || customProperties.Equals(properties))
                return;

            if (properties.ContainsKey(ActorProperties.PlayerName))
                name = (string)properties[ActorProperties.PlayerName];

            customProperties.MergeStringKeys(properties);
            customProperties.StripKeysWithNullValues();
        }

        protected internal void ChangeLocalID(int newID)
        {
            if (!IsLocal)
                return;
            actorID = newID;
        }

        public override string ToString()
        {
            return string.Format("#{0:00} '{1}'", ID, name);
        }
    }
}
