using System.Collections.Generic;
using Galmetec.ServerEngine.Client.Communication;
using Galmetec.ServerEngine.Client.Model;

namespace Galmetec.ServerEngine.Client.Service
{
    /// <summary>
    /// Accounts and logins. A successful login starts the session (SessionHelper) that the other
    /// services send with their requests. Every call blocks; null means the call failed.
    /// </summary>
    public class UserService : ServiceBase
    {
        public UserService() : base("User")
        {
        }

        /// <summary>The outcome of the last login call.</summary>
        public ResultCodes LastLoginResult { get; private set; }

        /// <summary>True when any of the devices belongs to an account; null on failure.</summary>
        public bool? IsUserDeviceIDExist(List<string> deviceIds)
        {
            object result;
            if (!TryCall("IsUserDeviceIDExist", Args("Devices", Wire.ToList(deviceIds)), out result))
                return null;
            return result is bool && (bool)result;
        }

        /// <summary>True when the name is taken (any letter case); null on failure.</summary>
        public bool? IsUsernameExist(string username)
        {
            object result;
            if (!TryCall("IsUsernameExist", Args("Username", username), out result))
                return null;
            return result is bool && (bool)result;
        }

        /// <summary>Creates the account; its devices move to it. Null on failure.</summary>
        public User AddUser(User user)
        {
            return User.FromWire(Call("AddUser", Args("User", user.ToWire())) as Dictionary<string, object>);
        }

        /// <summary>
        /// Sets the account's name. A rejected name comes back as the user with an
        /// INVALID_NAME_* code as its Username. Null on failure (also when the name is taken).
        /// </summary>
        public User SetUsername(int userId, string username)
        {
            return User.FromWire(Call("SetUsername", Args("UserId", userId, "Username", username)) as Dictionary<string, object>);
        }

        public User AddNewDevice(int userId, string deviceId)
        {
            return User.FromWire(Call("AddNewDevice", Args("UserId", userId, "Device", deviceId)) as Dictionary<string, object>);
        }

        /// <summary>The player name behind a lower-case chat login; null when unknown or on failure.</summary>
        public string GetUsernameByLogin(string login)
        {
            return Call("GetUsernameByLogin", Args("Login", login)) as string;
        }

        public User LoginByDeviceUUID(string deviceId)
        {
            return Login("LoginByDeviceUUID", Args("Device", deviceId));
        }

        public User LoginByGameCenterID(string gameCenterId)
        {
            return Login("LoginByGameCenterID", Args("SocialId", gameCenterId));
        }

        public User LoginByGooglePlayID(string googlePlayId)
        {
            return Login("LoginByGooglePlayID", Args("SocialId", googlePlayId));
        }

        /// <summary>Logs a bot or headless player in by name; the account is made on first use.</summary>
        public User LoginByUsername(string username)
        {
            return Login("LoginByUsername", Args("Username", username));
        }

        User Login(string method, Dictionary<string, object> args)
        {
            SessionHelper.Clear();
            object result;
            if (!TryCall(method, args, out result))
            {
                LastLoginResult = LastError == ServiceException.WrongLogin ? ResultCodes.WrongLogin : ResultCodes.ConnectionError;
                return null;
            }
            Dictionary<string, object> d = result as Dictionary<string, object>;
            User user = User.FromWire(Wire.GetDict(d, "User"));
            if (user == null)
            {
                LastLoginResult = ResultCodes.WrongLogin;
                return null;
            }
            SessionHelper.Start(user.UserId, Wire.GetString(d, "SessionToken"));
            LastLoginResult = ResultCodes.LoginSuccess;
            return user;
        }

        /// <summary>
        /// The account of a bot playing beside the logged-in player, made on first use; the
        /// player's session stays as it is. Null on failure.
        /// </summary>
        public User GetBotUser(string botName)
        {
            return User.FromWire(Call("GetBotUser", Args("Username", botName)) as Dictionary<string, object>);
        }

        /// <summary>True when the server answers (no login needed).</summary>
        public bool Ping()
        {
            object result;
            return TryCall("Ping", null, out result) && result is bool && (bool)result;
        }

        /// <summary>The logged-in account as the server holds it; null on failure.</summary>
        public User GetUser()
        {
            return User.FromWire(Call("GetUser", null) as Dictionary<string, object>);
        }

        /// <summary>
        /// True while the session lives; false (and a session error for SessionHelper) when it
        /// ended; null when the server could not be asked.
        /// </summary>
        public bool? CheckSession()
        {
            if (!SessionHelper.HasSession)
                return false;
            object result;
            if (!TryCall("CheckSession", null, out result))
                return null;
            bool alive = result is bool && (bool)result;
            if (!alive)
                SessionHelper.ReportSessionError();
            return alive;
        }

        public void Logout()
        {
            if (SessionHelper.HasSession)
                Call("Logout", null);
            SessionHelper.Clear();
        }
    }
}
