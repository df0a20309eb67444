namespace Assets._Client
{
    /// <summary>
    /// Values 5 to 12 are the free-for-all teams of the death match mode; they have no names.
    /// </summary>
    public enum Team : byte
    {
        None = 0,
        West = 1,
        East = 2,
        Neutral = 3,
        NewbieTeam = 4
    }

    public static class TeamExtensions
    {
        /// <summary>
        /// Number of team values, named and death match ones, usable as an array size.
        /// </summary>
        public const int TeamCount = 13;
    }
}
