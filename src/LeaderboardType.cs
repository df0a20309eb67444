/// <summary>
/// The leaderboards the game reports to after a match.
/// </summary>
public enum LeaderboardType
{
    TotalKills,
    MatchesWon,
    ExperienceEarned
}
