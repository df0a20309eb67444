using ExitGames.Client.Photon;

namespace Assets._Network.Photon.LoadbalancingApi
{
    /// <summary>
    /// A room as the lobby list shows it: name, counts, open state and the custom properties
    /// listed in the lobby. CacheProperties applies a received property table.
    /// </summary>
    public class RoomInfo
    {
        protected byte maxPlayers;
        protected bool isOpen = true;
        protected bool isVisible = true;
        private Hashtable customProperties = new Hashtable();

        public RoomInfo(string roomName, Hashtable properties)
        {
            Name = roomName;
            CacheProperties(properties);
        }

        public string Name { get; private set; }

        /// <summary>
        /// True once the server reported that the room is gone from the list.
        /// </summary>
        public bool removedFromList { get; internal set; }

        public virtual int PlayerCount { get; protected set; }

        public virtual int MaxPlayers
        {
            get { return maxPlayers; }
        }

        public virtual bool IsOpen
        {
            get { return isOpen; }
        }

        public virtual bool IsVisible
        {
            get { return isVisible; }
        }

        public Hashtable CustomProperties
        {
            get { return customProperties; }
        }

        /// <summary>
        /// The byte keys set the server-handled values, string keys the custom properties. A null
        /// value removes a custom property.
        /// </summary>
        public virtual void CacheProperties(Hashtable propertiesToCache)
        {
            if (propertiesToCache == null || propertiesToCache.Count == 0)
                return;

            if (propertiesToCache.ContainsKey(GamePropertyKey.Removed))
            {
                removedFromList = (bool)propertiesToCache[GamePropertyKey.Removed];
                if (removedFromList)
                    return;
            }
            if (propertiesToCache.ContainsKey(GamePropertyKey.MaxPlayers))
                maxPlayers = System.Convert.ToByte(propertiesToCache[GamePropertyKey.MaxPlayers]);
            if (propertiesToCache.ContainsKey(GamePropertyKey.IsOpen))
                isOpen = (bool)propertiesToCache[GamePropertyKey.IsOpen];
            if (propertiesToCache.ContainsKey(GamePropertyKey.IsVisible))
                isVisible = (bool)propertiesToCache[GamePropertyKey.IsVisible];
            if (propertiesToCache.ContainsKey(GamePropertyKey.PlayerCount))
                PlayerCount = System.Convert.ToInt32(propertiesToCache[GamePropertyKey.PlayerCount]);

            customProperties.MergeStringKeys(propertiesToCache);
            customProperties.StripKeysWithNullValues();
        }

        public override string ToString()
        {
            return string.Format("Room: '{0}' visible: {1} open: {2} max: {3} count: {4} props: {5}", Name, IsVisible, IsOpen, MaxPlayers, PlayerCount, customProperties.ToStringFull());
        }
    }
}
