using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

namespace Assets._Debug
{
    public static class DebugManager
    {
        /// <summary>
        /// Every option has an entry, so reading one never throws. Game features (attacking, bots
        /// offline, the minimap, network updates, score) start on; the test and logging switches
        /// start off.
        /// </summary>
        public static readonly Dictionary<DebugOption, bool> options = new Dictionary<DebugOption, bool>
        {
            { DebugOption.attack, true },
            { DebugOption.avoid, false },
            { DebugOption.bots, true },
            { DebugOption.hiqlobby, false },
            { DebugOption.minimap, true },
            { DebugOption.network, true },
            { DebugOption.pathlog, false },
            { DebugOption.score, true },
            { DebugOption.testroom, false }
        };

        public static void Log(object message, object context = null, GameObject go = null, LogType logType = LogType.Log)
        {
            string text = Format(message, go);
            Object unityContext = context as Object;
            switch (logType)
            {
                case LogType.Error:
                case LogType.Exception:
                case LogType.Assert:
                    Debug.LogError(text, unityContext);
                    break;
                case LogType.Warning:
                    Debug.LogWarning(text, unityContext);
                    break;
                default:
                    Debug.Log(text, unityContext);
                    break;
            }
        }

        public static void LogWarning(object message, object context = null, GameObject go = null)
        {
            Log(message, context, go, LogType.Warning);
        }

        public static void LogError(object message, object context = null, GameObject go = null)
        {
            Log(message, context, go, LogType.Error);
        }

        /// <summary>
        /// Logs the calling method of the sender, e.g. "[Command] GameManager.StartGame".
        /// </summary>
        public static void LogCommand(object sender, object message = null)
        {
            StackFrame frame = new StackFrame(1);
            string method = frame.GetMethod() != null ? frame.GetMethod().Name : string.Empty;
            string senderName = sender != null ? sender.GetType().Name : "null";
            string text = "[Command] " + senderName + "." + method;
            if (message != null)
            {
                text += ": " + message;
            }
            Debug.Log(text);
        }

        /// <summary>
        /// A failed assertion is logged as an error; execution goes on.
        /// </summary>
        public static void Assert(bool condition, string message = null)
        {
            if (!condition)
            {
                Log("Assertion failed" + (string.IsNullOrEmpty(message) ? string.Empty : ": " + message), null, null, LogType.Assert);
            }
        }

        /// <summary>
        /// Called by remote console commands when this client holds no master controller for its
        /// hero: the command can only run on the master, so it is logged and answered as not run.
        /// </summary>
        public static object RemoteCommand(string[] args)
        {
            string name = args != null && args.Length > 0 ? args[0] : string.Empty;
            LogWarning("Remote command " + name + " not run: this client is not the master");
            return "not run: " + name + " needs the master client";
        }

        private static string Format(object message, GameObject go)
        {
            string text = Convert.ToString(message);
            if (go != null)
            {
                text = "[" + go.name + "] " + text;
            }
            return text;
        }
    }
}
