namespace QuickgameData
{
    /// <summary>
    /// A room the matchmaking server put together: the room name on the game server, the map and
    /// the user ids of both teams.
    /// </summary>
    public class RoomData
    {
        public string Name;
        public string Map;
        public RoomTag Tag;
        public int[] FirstTeam = new int[0];
        public int[] SecondTeam = new int[0];

        public override string ToString()
        {
            return string.Format("{0} map {1} tag {2} teams {3}/{4}", Name, Map, Tag, FirstTeam.Length, SecondTeam.Length);
        }
    }
}
