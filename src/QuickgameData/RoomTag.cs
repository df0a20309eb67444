namespace QuickgameData
{
    /// <summary>
    /// Kind of room the matchmaking server fills. Sent in room properties as a byte.
    /// </summary>
    public enum RoomTag : byte
    {
        None,
        PVP,
        PVPCoop,
        PVPDRAFT,
        RankedS,
        RankedDuel,
        RankedTeam,
        NonRankedDuel,
        NonRankedTeam,
        TeamDeathmatch,
        CoopBoss,
        CoopBossYellow,
        CoopTraining,
        Tutorial,
        INSTANT_COOP_BOT_EASY,
        INSTANT_COOP_BOT_MEDIUM,
        INSTANT_COOP_BOT_HARD,
        EasyBots,
        NormalBots,
        HardBots
    }
}
