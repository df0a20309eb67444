using System;

namespace Assets._Network.Photon
{
    /// <summary>
    /// The player who joined or left the room.
    /// </summary>
    public class PlayerLeftJoinEventArgs : EventArgs
    {
        public readonly Player player;

        public PlayerLeftJoinEventArgs(Player player)
        {
            this.player = player;
        }
    }
}
