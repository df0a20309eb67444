using System;

namespace Galmetec.ServerEngine.Client.Communication
{
    /// <summary>
    /// Holds the login session and reports a lost session. A service call that meets a session
    /// error (from any thread) only flags it; CheckSessionError, called on the main thread, then
    /// raises OnSessionErrorAction once per error.
    /// </summary>
    public static class SessionHelper
    {
        static readonly object sync = new object();
        static bool sessionError;

        /// <summary>Raised on the thread that calls CheckSessionError, once per session error.</summary>
        public static event Action OnSessionErrorAction;

        /// <summary>The token of the current login; null when logged out.</summary>
        public static string SessionToken { get; private set; }

        /// <summary>The account of the current login; 0 when logged out.</summary>
        public static int UserId { get; private set; }

        public static bool HasSession
        {
            get { return SessionToken != null; }
        }

        public static void Start(int userId, string token)
        {
            lock (sync)
            {
                UserId = userId;
                SessionToken = token;
                sessionError = false;
            }
        }

        public static void Clear()
        {
            lock (sync)
            {
                UserId = 0;
                SessionToken = null;
                sessionError = false;
            }
        }

        public static void ReportSessionError()
        {
            lock (sync)
                sessionError = true;
        }

        /// <summary>
        /// Raises OnSessionErrorAction when a session error was flagged since the last check, and
        /// clears the flag. Returns true when it raised.
        /// </summary>
        public static bool CheckSessionError()
        {
            lock (sync)
            {
                if (!sessionError)
                    return false;
                sessionError = false;
            }
            Action handler = OnSessionErrorAction;
            if (handler != null)
                handler();
            return true;
        }
    }
}
