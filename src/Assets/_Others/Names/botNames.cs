namespace Assets._Others.Names
{
    /// <summary>
    /// Names given to bots and to a local player who has not chosen one.
    /// </summary>
    public static class botNames
    {
        public static string RandomName
        {
            get { return global::Names.botNames.RandomName; }
        }
    }
}
