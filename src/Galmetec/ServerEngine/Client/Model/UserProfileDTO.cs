/*
 * Reads the public view of other players' profiles from the server, as one entry or a whole list,
 * keeping only id, name and level.
 */
using System.Collections.Generic;
using Galmetec.ServerEngine.Client.Communication;

namespace Galmetec.ServerEngine.Client.Model
{
    /// <summary>What other players see of a profile (friends list, search).</summary>
    public class UserProfileDTO
    {
        public int UserId { get; set; }

        public string Username { get; set; }

        public int AccountLevel { get; set; }

        internal static UserProfileDTO FromWire(Dictionary<string, object> d)
        {
            // There is no null check, and any other keys in the entry are ignored.
            UserProfileDTO dto = new UserProfileDTO();
            dto.UserId = Wire.GetInt(d, "UserId");
            dto.Username = Wire.GetString(d, "Username");
            dto.AccountLevel = Wire.GetInt(d, "AccountLevel");
            return dto;
        }

        internal static List<UserProfileDTO> ListFromWire(object value)
        {
            List<UserProfileDTO> list = new List<UserProfileDTO>();
            // Each dictionary the wire list yields becomes one entry, in the same order.
            foreach (Dictionary<string, object> d in Wire.DictList(value))
                list.Add(FromWire(d));
            return list;
        }
    }
}
