/*
 * Hooks Application.logMessageReceived from the static constructor, so the first use of the class
 * starts capturing. The registered flag stops a second Register call from subscribing twice. Each
 * message is stored as "Type: text" under a lock on the list, then forwarded.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Logging
{
    /// <summary>
    /// Collects every log message of the engine and passes it on to onAnyLog. ClearLogs forgets
    /// what was collected.
    /// </summary>
    public static class LogCatcher
    {
        public delegate void LogHandler(string logString, string stackTrace, LogType type);

        public static event LogHandler onAnyLog;

        private static readonly List<string> logs = new List<string>();
        private static bool registered;

        static LogCatcher()
        {
            Register();
        }

        public static void Register()
        {
            if (registered)
                return;
            registered = true;
            Application.logMessageReceived += OnLog;
        }

        public static void ClearLogs()
        {
            lock (logs)
            {
                logs.Clear();
            }
        }

        private static void OnLog(string logString, string stackTrace, LogType type)
        {
            lock (logs)
            {
                logs.Add(type + ": " + logString);
            }
            // Copying the event to a local first means a subscriber leaving between the null check
            // and the call cannot cause a null invoke.
            var handler = onAnyLog;
            if (handler != null)
                handler(logString, stackTrace, type);
        }
    }
}
