using System.Collections.Generic;
using Assets._Client;

namespace P31.QuickGame
{
    /// <summary>
    /// The game room the player is in, seen from the quick game side: global is the current one,
    /// and its players are the room's players as NetworkManager holds them, the local one
    /// included.
    /// </summary>
    public class Room
    {
        private static readonly Room current = new Room();

        public static Room global
        {
            get { return current; }
        }

        public List<PlayerInfo> Players
        {
            get { return NetworkManager.instance.GetPlayersInRoom(); }
        }
    }
}
