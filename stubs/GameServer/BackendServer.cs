// Stand-in for the game's backend server: the Galmetec server engine the client services talk to
// (accounts, sessions, profiles, inventory, rotation, shop, redeem codes, matches). It answers
// from what it was sent and what it holds in memory; nothing is stored on disk.
// Requests and answers are plain values: null, bool, int, long, double, string,
// List<object> and Dictionary<string, object>.
using System;
using System.Collections.Generic;

namespace GameServer
{
    /// <summary>
    /// Thrown by a handler to answer with an error code instead of a result.
    /// </summary>
    public class BackendError : Exception
    {
        public BackendError(string code) : base(code)
        {
            Code = code;
        }

        public string Code { get; private set; }
    }

    /// <summary>
    /// The server: one request at a time (requests may come from several threads), answered with
    /// a dictionary holding either "Result" or "Error".
    /// </summary>
    public partial class BackendServer
    {
        public const string ErrorUnknownMethod = "UNKNOWN_METHOD";
        public const string ErrorSession = "SESSION_ERROR";
        public const string ErrorWrongLogin = "WRONG_LOGIN";
        public const string ErrorNotFound = "NOT_FOUND";
        public const string ErrorBadRequest = "BAD_REQUEST";

        static BackendServer defaultServer = CreateDefault();

        /// <summary>The server the in-process transport talks to; tests may replace it.</summary>
        public static BackendServer Default
        {
            get { return defaultServer; }
            set { defaultServer = value ?? new BackendServer(); }
        }

        readonly object sync = new object();
        readonly Dictionary<string, Func<Dictionary<string, object>, object>> handlers =
            new Dictionary<string, Func<Dictionary<string, object>, object>>();

        /// <summary>Time source; tests may set it to move the server's clock.</summary>
        public Func<DateTime> Clock = () => DateTime.UtcNow;

        /// <summary>Count of requests answered, by "Service.Method".</summary>
        public readonly Dictionary<string, int> RequestCounts = new Dictionary<string, int>();

        public BackendServer()
        {
            RegisterUserHandlers();
            RegisterProfileHandlers();
            RegisterShopHandlers();
            RegisterMatchHandlers();
        }

        void On(string service, string method, Func<Dictionary<string, object>, object> handler)
        {
            handlers[service + "." + method] = handler;
        }

        /// <summary>
        /// Answers one request. The answer holds "Result" on success or "Error" with a code.
        /// </summary>
        public Dictionary<string, object> Handle(string service, string method, IDictionary<string, object> arguments)
        {
            var answer = new Dictionary<string, object>();
            string key = service + "." + method;
            lock (sync)
            {
                int count;
                RequestCounts.TryGetValue(key, out count);
                RequestCounts[key] = count + 1;

                Func<Dictionary<string, object>, object> handler;
                if (!handlers.TryGetValue(key, out handler))
                {
                    answer["Error"] = ErrorUnknownMethod;
                    return answer;
                }
                var args = arguments == null ? new Dictionary<string, object>() : new Dictionary<string, object>(arguments);
                try
                {
                    answer["Result"] = handler(args);
                }
                catch (BackendError e)
                {
                    answer["Error"] = e.Code;
                }
                catch (Exception e)
                {
                    answer["Error"] = ErrorBadRequest + ": " + e.Message;
                }
            }
            return answer;
        }

        #region argument helpers
        static object Arg(Dictionary<string, object> args, string name)
        {
            object value;
            args.TryGetValue(name, out value);
            return value;
        }

        static string Str(Dictionary<string, object> args, string name)
        {
            object value = Arg(args, name);
            return value == null ? null : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        static int Int(Dictionary<string, object> args, string name)
        {
            object value = Arg(args, name);
            if (value == null)
                throw new BackendError(ErrorBadRequest + ": missing " + name);
            return Convert.ToInt32(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        static int Int(Dictionary<string, object> args, string name, int fallback)
        {
            object value = Arg(args, name);
            return value == null ? fallback : Convert.ToInt32(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        static List<string> StrList(Dictionary<string, object> args, string name)
        {
            var list = new List<string>();
            var value = Arg(args, name) as System.Collections.IEnumerable;
            if (value == null || value is string)
                return list;
            foreach (object o in value)
                list.Add(o == null ? null : o.ToString());
            return list;
        }

        static Dictionary<string, object> Dict(Dictionary<string, object> args, string name)
        {
            return Arg(args, name) as Dictionary<string, object>;
        }
        #endregion
    }
}
