// Stand-in for the game's backend server: accounts (by device id, by social id and by name), the
// name rules and the login sessions, held in memory.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    public class Account
    {
        public int UserId;
        public string Username;
        public List<string> Devices = new List<string>();
        public string GameCenterId;
        public string GooglePlayId;

        public Dictionary<string, object> ToWire()
        {
            var d = new Dictionary<string, object>();
            d["UserId"] = UserId;
            d["Username"] = Username;
            d["Login"] = Username == null ? null : Username.ToLowerInvariant();
            d["DevicesList"] = Devices.Cast<object>().ToList();
            d["GameCenterId"] = GameCenterId;
            d["GooglePlayId"] = GooglePlayId;
            return d;
        }
    }

    public partial class BackendServer
    {
        public const string InvalidNameWrongCharacters = "INVALID_NAME_WRONG_CHARACTERS";
        public const string InvalidNameNullOrEmpty = "INVALID_NAME_NULL_OR_EMPTY";
        public const string InvalidNameTooLong = "INVALID_NAME_TOO_LONG";
        public const string InvalidNameTooShort = "INVALID_NAME_TOO_SHORT";
        public const int NameMinLength = 3;
        public const int NameMaxLength = 16;

        /// <summary>A session with no request for this long is over.</summary>
        public TimeSpan SessionLifetime = TimeSpan.FromMinutes(30);

        readonly List<Account> accounts = new List<Account>();
        readonly Dictionary<string, int> sessions = new Dictionary<string, int>();
        readonly Dictionary<string, DateTime> sessionSeen = new Dictionary<string, DateTime>();
        int nextUserId = 1;
        int nextSession = 1;

        Account FindAccount(int userId)
        {
            return accounts.FirstOrDefault(a => a.UserId == userId);
        }

        Account FindByName(string name)
        {
            if (name == null)
                return null;
            return accounts.FirstOrDefault(a => a.Username != null && string.Equals(a.Username, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Null when the name is acceptable, else the INVALID_NAME_* code. Letters, digits, '_',
        /// '-' and '.' are allowed; the length counts after trimming.
        /// </summary>
        public static string CheckName(string name)
        {
            if (name == null || name.Trim().Length == 0)
                return InvalidNameNullOrEmpty;
            string trimmed = name.Trim();
            if (trimmed.Length < NameMinLength)
                return InvalidNameTooShort;
            if (trimmed.Length > NameMaxLength)
                return InvalidNameTooLong;
            foreach (char c in trimmed)
            {
                if (!char.IsLetterOrDigit(c) && c != '_' && c != '-' && c != '.')
                    return InvalidNameWrongCharacters;
            }
            return null;
        }

        string OpenSession(Account account)
        {
            // One session per account: a new login ends the older one.
            foreach (var old in sessions.Where(s => s.Value == account.UserId).Select(s => s.Key).ToList())
            {
                sessions.Remove(old);
                sessionSeen.Remove(old);
            }
            string token = "S" + (nextSession++) + "-" + account.UserId + "-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            sessions[token] = account.UserId;
            sessionSeen[token] = Clock();
            return token;
        }

        bool IsSessionValid(string token)
        {
            DateTime seen;
            if (token == null || !sessionSeen.TryGetValue(token, out seen))
                return false;
            if (Clock() - seen > SessionLifetime)
            {
                sessions.Remove(token);
                sessionSeen.Remove(token);
                return false;
            }
            return true;
        }

        /// <summary>
        /// The account of the request's session; a missing, replaced or stale session is a
        /// session error. The request's UserId, when sent, must be the session's own.
        /// </summary>
        Account SessionAccount(Dictionary<string, object> args)
        {
            string token = Str(args, "SessionToken");
            if (!IsSessionValid(token))
                throw new BackendError(ErrorSession);
            sessionSeen[token] = Clock();
            var account = FindAccount(sessions[token]);
            if (account == null)
                throw new BackendError(ErrorSession);
            object sentId = Arg(args, "UserId");
            if (sentId != null && Convert.ToInt32(sentId) != account.UserId)
                throw new BackendError(ErrorSession);
            return account;
        }

        Dictionary<string, object> LoginAnswer(Account account)
        {
            if (account == null)
                throw new BackendError(ErrorWrongLogin);
            var d = new Dictionary<string, object>();
            d["User"] = account.ToWire();
            d["SessionToken"] = OpenSession(account);
            return d;
        }

        void RegisterUserHandlers()
        {
            On("User", "IsUserDeviceIDExist", a =>
            {
                var devices = StrList(a, "Devices");
                return accounts.Any(acc => acc.Devices.Any(devices.Contains));
            });
            On("User", "IsUsernameExist", a => FindByName(Str(a, "Username")) != null);
            On("User", "AddUser", a =>
            {
                var sent = Dict(a, "User") ?? new Dictionary<string, object>();
                var account = new Account();
                account.UserId = nextUserId++;
                var name = Str(sent, "Username");
                // A name is only kept when it is valid and free; otherwise it is set later.
                if (CheckName(name) == null && FindByName(name) == null)
                    account.Username = name.Trim();
                foreach (var device in StrList(sent, "DevicesList"))
                {
                    if (string.IsNullOrEmpty(device))
                        continue;
                    // A device belongs to one account: it moves to the new one.
                    foreach (var other in accounts)
                        other.Devices.Remove(device);
                    account.Devices.Add(device);
                }
                account.GameCenterId = Str(sent, "GameCenterId");
                account.GooglePlayId = Str(sent, "GooglePlayId");
                accounts.Add(account);
                return account.ToWire();
            });
            On("User", "SetUsername", a =>
            {
                var account = FindAccount(Int(a, "UserId"));
                if (account == null)
                    throw new BackendError(ErrorNotFound);
                string name = Str(a, "Username");
                string invalid = CheckName(name);
                if (invalid != null)
                {
                    // Rejections are answered as the user with the code as its name.
                    var rejected = account.ToWire();
                    rejected["Username"] = invalid;
                    return rejected;
                }
                var holder = FindByName(name);
                if (holder != null && holder != account)
                    throw new BackendError("NAME_TAKEN");
                account.Username = name.Trim();
                return account.ToWire();
            });
            On("User", "AddNewDevice", a =>
            {
                var account = FindAccount(Int(a, "UserId"));
                if (account == null)
                    throw new BackendError(ErrorNotFound);
                string device = Str(a, "Device");
                if (!string.IsNullOrEmpty(device) && !account.Devices.Contains(device))
                {
                    foreach (var other in accounts)
                        other.Devices.Remove(device);
                    account.Devices.Add(device);
                }
                return account.ToWire();
            });
            On("User", "LoginByDeviceUUID", a =>
            {
                string device = Str(a, "Device");
                return LoginAnswer(string.IsNullOrEmpty(device) ? null : accounts.FirstOrDefault(acc => acc.Devices.Contains(device)));
            });
            On("User", "LoginByGameCenterID", a =>
            {
                string id = Str(a, "SocialId");
                return LoginAnswer(string.IsNullOrEmpty(id) ? null : accounts.FirstOrDefault(acc => acc.GameCenterId == id));
            });
            On("User", "LoginByGooglePlayID", a =>
            {
                string id = Str(a, "SocialId");
                return LoginAnswer(string.IsNullOrEmpty(id) ? null : accounts.FirstOrDefault(acc => acc.GooglePlayId == id));
            });
            On("User", "LoginByUsername", a =>
            {
                // Bots and headless players log in by name; the account is made on first use.
                string name = Str(a, "Username");
                var account = FindByName(name);
                if (account == null)
                {
                    if (CheckName(name) != null)
                        throw new BackendError(ErrorWrongLogin);
                    account = new Account { UserId = nextUserId++, Username = name.Trim() };
                    accounts.Add(account);
                    EnsureProfile(account.UserId);
                }
                return LoginAnswer(account);
            });
            On("User", "GetBotUser", a =>
            {
                // A player's client names the bots of its own game: they get accounts (made on
                // first use) but no session, so the player's session is kept.
                SessionAccount(a);
                string name = Str(a, "Username");
                var account = FindByName(name);
                if (account == null)
                {
                    if (CheckName(name) != null)
                        throw new BackendError(ErrorBadRequest + ": " + CheckName(name));
                    account = new Account { UserId = nextUserId++, Username = name.Trim() };
                    accounts.Add(account);
                    EnsureProfile(account.UserId);
                }
                return account.ToWire();
            });
            On("User", "Ping", a => true);
            On("User", "GetUser", a => SessionAccount(a).ToWire());
            On("User", "GetUsernameByLogin", a =>
            {
                var account = FindByName(Str(a, "Login"));
                return account == null ? null : account.Username;
            });
            On("User", "CheckSession", a => IsSessionValid(Str(a, "SessionToken")));
            On("User", "Logout", a =>
            {
                string token = Str(a, "SessionToken");
                bool known = token != null && sessions.Remove(token);
                if (token != null)
                    sessionSeen.Remove(token);
                return known;
            });
        }
    }
}
