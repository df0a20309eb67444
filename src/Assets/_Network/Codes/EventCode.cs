namespace Assets._Network.Codes
{
    /// <summary>
    /// Event codes the Photon LoadBalancing server itself sends. The game's own events (GameEvent)
    /// use the low codes.
    /// </summary>
    public static class EventCode
    {
        public const byte GameList = 230;
        public const byte GameListUpdate = 229;
        public const byte AppStats = 226;
        public const byte PropertiesChanged = 253;
        public const byte Leave = 254;
        public const byte Join = 255;
    }
}
