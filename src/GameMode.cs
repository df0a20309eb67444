/// <summary>
/// Rules played in a room. Sent in room properties as a byte.
/// </summary>
public enum GameMode : byte
{
    Classic,
    DeathMatch,
    CaptureTheFlag,
    BattleArena,
    BossMode
}
