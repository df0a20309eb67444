using System.Collections.Generic;
using Galmetec.ServerEngine.Client.Communication;

namespace Galmetec.ServerEngine.Client.Model
{
    /// <summary>
    /// An account: its id, its name (empty until set), the devices that log into it and the social
    /// ids linked to it.
    /// </summary>
    public class User
    {
        public User()
        {
            DevicesList = new List<string>();
        }

        public int UserId { get; set; }

        public string Username { get; set; }

        /// <summary>The lower-case name used as the chat (XMPP) login.</summary>
        public string Login { get; set; }

        public List<string> DevicesList { get; set; }

        public string GameCenterId { get; set; }

        public string GooglePlayId { get; set; }

        internal static User FromWire(Dictionary<string, object> d)
        {
            if (d == null)
                return null;
            User user = new User();
            user.UserId = Wire.GetInt(d, "UserId");
            user.Username = Wire.GetString(d, "Username");
            user.Login = Wire.GetString(d, "Login");
            user.DevicesList = Wire.StringList(Wire.Get(d, "DevicesList"));
            user.GameCenterId = Wire.GetString(d, "GameCenterId");
            user.GooglePlayId = Wire.GetString(d, "GooglePlayId");
            return user;
        }

        internal Dictionary<string, object> ToWire()
        {
            return Wire.Args("UserId", UserId, "Username", Username, "DevicesList", Wire.ToList(DevicesList),
                "GameCenterId", GameCenterId, "GooglePlayId", GooglePlayId);
        }
    }
}
