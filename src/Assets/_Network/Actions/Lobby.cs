using System.Collections.Generic;
using System.Linq;
using Assets._Network.Photon;

namespace Assets._Network.Actions
{
    /// <summary>
    /// Room list and room membership of the local client, read from the Photon client.
    /// addBots is the choice for rooms this client creates for tests.
    /// </summary>
    public class Lobby
    {
        public static bool addBots = true;

        private readonly PhotonGame photon;

        public Lobby(PhotonGame photon)
        {
            this.photon = photon;
        }

        public bool IsInRoom
        {
            get { return photon != null && photon.currentPhotonRoom != null && photon.IsInRoom; }
        }

        /// <summary>
        /// Rooms of the lobby list, as the server last sent them.
        /// </summary>
        public List<Room> Rooms
        {
            get
            {
                if (photon == null)
                    return new List<Room>();
                return photon.RoomInfoList.Values.Select(info => new Room(info)).ToList();
            }
        }

        /// <summary>
        /// Rooms still waiting for players that can be joined.
        /// </summary>
        public List<Room> GetLobbyRooms()
        {
            return Rooms.Where(r => r.isOpen && r.isVisible && !r.IsGameRunning).ToList();
        }

        /// <summary>
        /// Rooms with a match in progress, for spectators.
        /// </summary>
        public List<Room> GetRunningGames()
        {
            return Rooms.Where(r => r.IsGameRunning && !r.GameHasEnded && r.SpectatorCount < Room.MaxSpectators).ToList();
        }
    }
}
