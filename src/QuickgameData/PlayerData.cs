namespace QuickgameData
{
    /// <summary>
    /// A player as the matchmaking server knows it.
    /// </summary>
    public class PlayerData
    {
        public int Id;
        public string Name;
        public int UserID;

        public override string ToString()
        {
            return string.Format("{0} ({1})", Name, UserID);
        }
    }
}
