/*
 * Wraps a Photon player so that game state lives in a PlayerInfo and is mirrored to the room as
 * actor properties keyed by byte codes. Each IPlayer setter updates playerinfo and then calls
 * SetProperty. SetProperty queues the value only for the local player while joined, and sends it
 * at once unless manualSending holds it for SendCachedManualyProperties. AllProperties rebuilds
 * the full set from playerinfo over CustomProperties. CacheProperties applies incoming changes:
 * remote players take them, and the local player pushes its own value back when they differ. Each
 * setter's byte key must match the one used in those two members.
 */
using Assets._Client;
using Assets._Network.Photon.LoadbalancingApi;
using Assets._Skins;
using ExitGames.Client.Photon;
using System;
namespace Assets._Network.Photon
{
    public class Player : PhotonPlayer, IPlayer
    {
        /// <summary>
        /// Single store for every IPlayer value; getters read it, and setters write it before any
        /// network send.
        /// </summary>
        public PlayerInfo playerinfo = new PlayerInfo();

        /// <summary>
        /// Field initializers run before the base constructor in C#, so playerinfo already exists
        /// while base(...) runs. Name and ID are assigned after it, and HeroParams is filled so it
        /// is never left null.
        /// </summary>
        protected internal Player(string name, int actorID, bool isLocal)
            : base(name, actorID, isLocal)
        {
            playerinfo.Name = name;
            playerinfo.ID = actorID;
            if (playerinfo.HeroParams == null)
            {
                playerinfo.HeroParams = new HeroParams();
            }
        }

        /// <summary>
        /// Same as the other constructor, but passes the initial properties to the base. Name and
        /// ID are set from the arguments afterwards, so they replace any name or ID written into
        /// playerinfo during base construction.
        /// </summary>
        protected internal Player(string name, int actorID, bool isLocal, Hashtable playerProperties)
            : base(name, actorID, isLocal, playerProperties)
        {
            playerinfo.Name = name;
            playerinfo.ID = actorID;
            if (playerinfo.HeroParams == null)
            {
                playerinfo.HeroParams = new HeroParams();
            }
        }

        #region IPlayer Members

        public string Name
        {
            get
            {
                return playerinfo.Name;
            }
            set
            {
                playerinfo.Name = value;
            }
        }

        /// <summary>
        /// Hides the base method rather than overriding it, so playerinfo.ID stays in step only
        /// when the call is made through a Player reference.
        /// </summary>
        protected internal new void ChangeLocalID(int newID)
        {
            base.ChangeLocalID(newID);
            playerinfo.ID = newID;
        }

        public int ID
        {
            get
            {
                return playerinfo.ID;
            }
        }

        public bool IsReady
        {
            get
            {
                return playerinfo.IsReady;
            }
            set
            {
                playerinfo.IsReady = value;
                // Sent under the same key that CacheProperties reads, so other clients' copies of
                // this player pick up the new value.
                SetProperty(global::Codes.IS_READY_KEY, playerinfo.IsReady);
            }
        }

        public float LoadingProgress
        {
            get
            {
                return playerinfo.LoadingProgress;
            }
            set
            {
                playerinfo.LoadingProgress = value;
                SetProperty(244, playerinfo.LoadingProgress);
            }
        }

        public string CharacterName
        {
            get
            {
                return playerinfo.CharacterName;
            }
            set
            {

                // Skips the send only when the stored name is non-empty and equal; a null or empty
                // stored name always sends, even when value is the same.
                if (!string.IsNullOrEmpty(playerinfo.CharacterName) && playerinfo.CharacterName.Equals(value))
                {
                    return;
                }
                playerinfo.CharacterName = value;
                SetProperty(250, playerinfo.CharacterName);
            }
        }

        public int HeroID
        {
            get
            {
                return playerinfo.HeroID;
            }
            set
            {
                playerinfo.HeroID = value;
                SetProperty(global::Codes.HERO_ID_KEY, playerinfo.HeroID);
            }
        }

        public Team Team
        {
            get
            {
                return playerinfo.Team;
            }
            set
            {
                playerinfo.Team = value;
                SetProperty(global::Codes.TEAM_KEY, playerinfo.Team);
            }
        }

        public string ClientVersion
        {
            get
            {
                return playerinfo.ClientVersion;
            }
            set
            {
                playerinfo.ClientVersion = value;
                SetProperty(237, playerinfo.ClientVersion);
            }
        }

        public int PingValue
        {
            get
            {
                return playerinfo.PingValue;
            }
            set
            {
                playerinfo.PingValue = value;
                SetProperty(248, PingValue);
            }
        }

        public int FpsValue
        {
            get
            {
                return playerinfo.FpsValue;
            }
            set
            {
                playerinfo.FpsValue = value;
                SetProperty(247, playerinfo.FpsValue);
            }
        }

        public int SlotNumber
        {
            get
            {
                return playerinfo.SlotNumber;
            }
            set
            {
                playerinfo.SlotNumber = value;
                SetProperty(global::Codes.SLOT_NUMBER_KEY, playerinfo.SlotNumber);
            }
        }

        public HeroParams HeroParams
        {
            get
            {
                return playerinfo.HeroParams;
            }
            set
            {
                playerinfo.HeroParams = value;
                SetProperty(240, playerinfo.HeroParams);
            }
        }

        public int UserDBID
        {
            get
            {
                return playerinfo.UserDBID;
            }
            set
            {
                playerinfo.UserDBID = value;
                SetProperty(241, playerinfo.UserDBID);
            }
        }

        public string Mutagens
        {
            get
            {
                return playerinfo.Mutagens;
            }
            set
            {
                if (!string.IsNullOrEmpty(playerinfo.Mutagens) && playerinfo.Mutagens.Equals(value))
                {
                    return;
                }
                playerinfo.Mutagens = value;
                SetProperty(239, playerinfo.Mutagens);
            }
        }

        public float Level
        {
            get
            {
                return playerinfo.Level;
            }
            set
            {
                playerinfo.Level = value;
                SetProperty(242, playerinfo.Level);
            }
        }

        /// <summary>
        /// Always false for this class, so no player built here is reported as a bot.
        /// </summary>
        public bool IsBot
        {
            get
            {
                return false;
            }
        }

        public bool IsSpectator
        {
            get
            {
                return playerinfo.IsSpectator;
            }

            set
            {
                // An equal value returns early, so setting the same flag twice produces one
                // update.
                if (playerinfo.IsSpectator == value)
                    return;

                playerinfo.IsSpectator = value;
                SetProperty(252, playerinfo.IsSpectator);
            }
        }

        #endregion IPlayer Members

        /// <summary>
        /// When true, SetProperty only collects values, and the caller must call
        /// SendCachedManualyProperties to send them in one batch. For example, set it, change Team
        /// and SlotNumber, then call it so both go out in a single OpSetPropertiesOfActor call.
        /// </summary>
        public bool manualSending = false;
        /// <summary>
        /// Keyed by property byte, so setting the same property twice before a send keeps only the
        /// latest value.
        /// </summary>
        private Hashtable propertiesToSend;

        /// <summary>
        /// Sends only in multiplayer, but always drops the queue and turns manualSending off.
        /// Values queued outside multiplayer are therefore discarded, not kept for later.
        /// </summary>
        public void SendCachedManualyProperties()
        {
            if (propertiesToSend != null && NetworkManager.instance.isMultiplayer)
                LoadBalancingClient.OpSetPropertiesOfActor(ID, propertiesToSend);

            propertiesToSend = null;
            manualSending = false;
        }

        private void SetProperty(byte property, object value)
        {
            // For remote players, or a local player that has not yet joined, the value stays in
            // playerinfo only and nothing is queued or sent.
            if (IsLocal && LoadBalancingClient != null && LoadBalancingClient.State == ClientState.Joined)
            {
                if (propertiesToSend == null)
                {
                    propertiesToSend = new Hashtable();
                }

                propertiesToSend[property] = value;

                // Without batching, each setter sends its own one-entry table right away.
                if (!manualSending)
                    SendCachedManualyProperties();
            }
        }

        /// <summary>
        /// Builds a new table on each call: CustomProperties first, then the playerinfo values. For
        /// these keys, playerinfo overwrites whatever CustomProperties held.
        /// </summary>
        public override Hashtable AllProperties
        {
            get
            {
                Hashtable allProperties = new Hashtable();
                allProperties.Merge(CustomProperties);
                allProperties[ActorProperties.PlayerName] = this.Name;
                allProperties[global::Codes.TEAM_KEY] = this.Team;
                allProperties[(byte)247] = this.playerinfo.FpsValue;
                allProperties[(byte)248] = this.playerinfo.PingValue;
                allProperties[global::Codes.SLOT_NUMBER_KEY] = this.playerinfo.SlotNumber;
                allProperties[(byte)242] = this.playerinfo.Level;
                allProperties[(byte)250] = this.playerinfo.CharacterName;
                allProperties[global::Codes.HERO_ID_KEY] = this.playerinfo.HeroID;
                allProperties[global::Codes.IS_READY_KEY] = this.IsReady;
                allProperties[(byte)244] = this.LoadingProgress;
                allProperties[(byte)240] = this.playerinfo.HeroParams;
                allProperties[(byte)241] = this.playerinfo.UserDBID;
                allProperties[(byte)239] = this.playerinfo.Mutagens;
                allProperties[(byte)237] = this.playerinfo.ClientVersion;
                allProperties[(byte)252] = this.IsSpectator;

                return allProperties;
            }
        }

        public override void CacheProperties(Hashtable properties)
        {
            // Returns without changes on null, on an empty table, or on a table that Equals the
            // current CustomProperties.
            if (properties == null || properties.Count == 0 || this.CustomProperties.Equals(properties))
            {
                return;
            }

            // For keys the local player owns, a differing incoming value is not taken; the local
            // value is sent back instead, so the room ends up with what the local player set.
            if (properties.ContainsKey(ActorProperties.PlayerName))
            {
                string name = (string)properties[ActorProperties.PlayerName];
                if (IsLocal)
                {
                    if (!name.Equals(playerinfo.Name))
                    {
                        SetProperty(ActorProperties.PlayerName, playerinfo.Name);
                    }
                }
                else
                {
                    playerinfo.Name = name;
                }
            }

            // Team, slot, level, character name and hero ID are applied for local and remote
            // players alike. An incoming value for any of them overwrites the local one and is not
            // sent back.
            if (properties.ContainsKey(global::Codes.TEAM_KEY))
            {
                // Unboxes as byte before converting to Team, so the value must arrive as a boxed
                // byte; any other boxed type throws InvalidCastException.
                Team team = (Team)(byte)properties[global::Codes.TEAM_KEY];
                playerinfo.Team = team;

            }

            if (properties.ContainsKey((byte)248))
            {
                int ping = (int)properties[(byte)248];
                if (IsLocal)
                {
                    if (!ping.Equals(playerinfo.PingValue))
                    {
                        SetProperty(248, playerinfo.PingValue);
                    }
                }
                else
                {
                    playerinfo.PingValue = ping;
                }
            }

            if (properties.ContainsKey(global::Codes.SLOT_NUMBER_KEY))
            {
                int slot = (int)properties[global::Codes.SLOT_NUMBER_KEY];
                playerinfo.SlotNumber = slot;
            }

            if (properties.ContainsKey((byte)242))
            {
                // Convert.ToSingle accepts any numeric boxed type, unlike the direct casts used
                // for the other keys, which throw when the boxed type differs.
                float level = Convert.ToSingle(properties[(byte)242]);
                playerinfo.Level = level;
            }

            if (properties.ContainsKey((byte)247))
            {
                int fps = (int)properties[(byte)247];
                if (IsLocal)
                {
                    if (!fps.Equals(playerinfo.FpsValue))
                    {
                        SetProperty(247, playerinfo.FpsValue);
                    }
                }
                else
                {
                    playerinfo.FpsValue = fps;
                }
            }

            if (properties.ContainsKey((byte)237))
            {
                string clientVersion = (string)properties[(byte)237];
                if (IsLocal)
                {
                    if (!clientVersion.Equals(playerinfo.ClientVersion))
                    {
                        SetProperty(237, playerinfo.ClientVersion);
                    }
                }
                else
                {
                    playerinfo.ClientVersion = clientVersion;
                }
            }

            if (properties.ContainsKey((byte)250))
            {
                string characterName = (string)properties[(byte)250];
                playerinfo.CharacterName = characterName;
            }

            if (properties.ContainsKey(global::Codes.HERO_ID_KEY))
            {
                int heroID = (int)properties[global::Codes.HERO_ID_KEY];
                playerinfo.HeroID = heroID;
            }


            if (properties.ContainsKey(global::Codes.IS_READY_KEY))
            {
                bool ready = (bool)properties[global::Codes.IS_READY_KEY];
                if (IsLocal)
                {
                    if (!ready.Equals(playerinfo.IsReady))
                    {
                        SetProperty(global::Codes.IS_READY_KEY, playerinfo.IsReady);
                    }
                }
                else
                {
                    playerinfo.IsReady = ready;
                }
            }

            if (properties.ContainsKey((byte)244))
            {
                float progress = (float)properties[(byte)244];
                if (IsLocal)
                {
                    if (!progress.Equals(playerinfo.LoadingProgress))
                    {
                        SetProperty(244, playerinfo.LoadingProgress);
                    }
                }
                else
                {
                    playerinfo.LoadingProgress = progress;
                }
            }

            if (properties.ContainsKey((byte)240))
            {
                HeroParams heroParams = (HeroParams)properties[(byte)240];

                if (IsLocal)
                {
                    if (heroParams != playerinfo.HeroParams)
                        SetProperty(240, playerinfo.HeroParams);
                }
                else
                {
                    playerinfo.HeroParams = heroParams;
                }

            }

            if (properties.ContainsKey((byte)241))
            {
                int userId = (int)properties[(byte)241];
                if (IsLocal)
                {
                    if (!userId.Equals(playerinfo.UserDBID))
                        SetProperty(241, playerinfo.UserDBID);
                }
                else
                {
                    playerinfo.UserDBID = userId;
                }
            }

            if (properties.ContainsKey((byte)239))
            {
                string mutagens = (string)properties[(byte)239];
                if (IsLocal)
                {
                    if (!mutagens.Equals(playerinfo.Mutagens))
                        SetProperty(239, playerinfo.Mutagens);
                }
                else
                {
                    playerinfo.Mutagens = mutagens;
                }
            }

            if (properties.ContainsKey((byte)252))
            {
                bool isSpectator = (bool)properties[(byte)252];
                if (IsLocal)
                {
                    if (!isSpectator.Equals(playerinfo.IsSpectator))
                        SetProperty(252, playerinfo.IsSpectator);
                }
                else
                {

                    playerinfo.IsSpectator = isSpectator;
                }
            }

            // After the typed fields are handled, the string-keyed entries of the incoming table
            // are merged into CustomProperties.
            this.CustomProperties.MergeStringKeys(properties);
        }

        /// <summary>
        /// Delegates to PlayerInfo, so the text comes from that type's ToString.
        /// </summary>
        public override string ToString()
        {
            return playerinfo.ToString();
        }
    }
}
