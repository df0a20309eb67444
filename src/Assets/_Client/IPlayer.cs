using Assets._Skins;

namespace Assets._Client
{
    /// <summary>
    /// A player of a match as the lobby and the game see it: a network player or a plain
    /// PlayerInfo (the local player offline, bots, replays).
    /// </summary>
    public interface IPlayer
    {
        string Name { get; set; }
        /// <summary>
        /// Key of the player in the loading progress table.
        /// </summary>
        string FullName { get; }
        int ID { get; }
        bool IsReady { get; set; }
        float LoadingProgress { get; set; }
        string CharacterName { get; set; }
        int HeroID { get; set; }
        Team Team { get; set; }
        string ClientVersion { get; set; }
        int PingValue { get; set; }
        int FpsValue { get; set; }
        int SlotNumber { get; set; }
        HeroParams HeroParams { get; set; }
        int UserDBID { get; set; }
        string Mutagens { get; set; }
        float Level { get; set; }
        bool IsBot { get; }
        bool IsSpectator { get; set; }
    }
}
