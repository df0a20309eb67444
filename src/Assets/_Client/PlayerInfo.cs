/*
 * Holds one player's lobby and match data as plain settable properties and implements IPlayer. It
 * adds nothing beyond starting defaults and a readable debug string.
 */
using System;
using Assets._Skins;

namespace Assets._Client
{
    /// <summary>
    /// Plain data of one player. A network Player keeps its values in one of these; offline, bots
    /// and replays use it directly.
    /// </summary>
    [Serializable]
    public class PlayerInfo : IPlayer
    {
        /// <summary>
        /// The strings start empty, so a fresh instance has no null names. HeroID and SlotNumber
        /// start at -1, which keeps 0 free as a real hero or slot.
        /// </summary>
        public PlayerInfo()
        {
            Name = string.Empty;
            CharacterName = string.Empty;
            Mutagens = string.Empty;
            ClientVersion = string.Empty;
            HeroID = -1;
            SlotNumber = -1;
        }

        public string Name { get; set; }

        /// <summary>
        /// FullName is simply Name here, so the loading progress table keys a PlayerInfo by its
        /// name.
        /// </summary>
        public string FullName
        {
            get { return Name; }
        }

        public int ID { get; set; }
        public bool IsReady { get; set; }
        public float LoadingProgress { get; set; }
        public string CharacterName { get; set; }
        public int HeroID { get; set; }
        public Team Team { get; set; }
        public string ClientVersion { get; set; }
        public int PingValue { get; set; }
        public int FpsValue { get; set; }
        public int SlotNumber { get; set; }
        public HeroParams HeroParams { get; set; }
        public int UserDBID { get; set; }
        public string Mutagens { get; set; }
        public float Level { get; set; }
        /// <summary>
        /// IPlayer exposes only a getter for IsBot, but this type also has a setter, so a bot is
        /// marked through the concrete type.
        /// </summary>
        public bool IsBot { get; set; }
        public bool IsSpectator { get; set; }

        public override string ToString()
        {
            // The bot and spectator words are appended only when their flags are set. A ready bot
            // ends "ready True bot", and anyone else ends at the ready flag.
            return string.Format("Player {0} id {1} team {2} slot {3} hero {4} {5} ready {6}{7}{8}", Name, ID, Team, SlotNumber, HeroID, CharacterName, IsReady, IsBot ? " bot" : string.Empty, IsSpectator ? " spectator" : string.Empty);
        }
    }
}
