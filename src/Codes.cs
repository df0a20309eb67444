using Assets._Network.Codes;

/// <summary>
/// Keys of the room lobby: the byte keys of room commands (sent to the game master or from it to
/// all), actor property keys (the byte keys Assets._Network.Photon.Player reads) and room property
/// keys.
/// </summary>
public static class Codes
{
    // Room command keys
    public const byte SELECT_CHARACTER = 1;
    public const byte SELECT_SLOT = 2;
    public const byte SELECT_TEAM = 3;
    public const byte GET_AVAILABLE_CHARACTERS = 4;
    public const byte LOBBY_START_TIME = 5;
    public const byte LOBBY_START_TEST = 6;

    /// <summary>
    /// Key of the player and bot list in the BotPlayerData event.
    /// </summary>
    public const byte ENUMERABLE_AVAILABLE_PLAYERS_KEY = 7;

    // Actor property keys
    public const byte IS_READY_KEY = 249;
    public const byte TEAM_KEY = 254;
    public const byte SLOT_NUMBER_KEY = 245;
    public const byte HERO_ID_KEY = 243;
    /// <summary>
    /// Same key as the character name: the game master's choice becomes the actor's character.
    /// </summary>
    public const byte TRY_SELECT_CHARACTER_KEY = 250;
    public const string IN_GAME_KEY = "InGame";
    public const string IS_BOT_KEY = "IsBot";

    // Room property keys
    public const string ROOM_CUSTOM_PROP_ROOM_STATE_KEY = RoomProperty.RoomState;
}
