using System.Text;
using ExitGames.Client.Photon;
using UnityEngine;

namespace Assets._Network
{
    /// <summary>
    /// Time and identifiers shared by the game master and the other clients.
    /// </summary>
    public static class SyncTools
    {
        /// <summary>
        /// Server time in milliseconds; the local clock when there is no network manager.
        /// </summary>
        public static int Time
        {
            get
            {
                if (NetworkManager.instance != null)
                    return NetworkManager.instance.ServerTimeInMilliSeconds;
                return (int)(UnityEngine.Time.time * 1000f);
            }
        }

        /// <summary>
        /// A number for an entity standing at a place: the entity id combined with the position
        /// rounded to a tenth of a unit. The same id and place give the same number.
        /// </summary>
        public static int GeneratePositionID(int id, Vector3 position)
        {
            unchecked
            {
                int hash = id;
                hash = hash * 397 ^ (int)System.Math.Round(position.x * 10f);
                hash = hash * 397 ^ (int)System.Math.Round(position.y * 10f);
                hash = hash * 397 ^ (int)System.Math.Round(position.z * 10f);
                return hash;
            }
        }

        /// <summary>
        /// The entries of an action table as "key=value" pairs.
        /// </summary>
        public static string FormatAction(Hashtable action)
        {
            if (action == null)
                return "null";
            StringBuilder builder = new StringBuilder("{");
            bool first = true;
            foreach (var entry in action)
            {
                if (!first)
                    builder.Append(", ");
                first = false;
                builder.Append(entry.Key).Append('=').Append(entry.Value);
            }
            return builder.Append('}').ToString();
        }
    }
}
