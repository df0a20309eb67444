// Stand-in for UnityEngine.Debug (Unity engine): logs go to standard output through Engine.Log.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            Engine.Log(LogType.Log, Convert.ToString(message), Environment.StackTrace);
        }

        /// <summary>
        /// The context object is ignored here, while Unity uses it to link the log entry to that
        /// object in the editor.
        /// </summary>
        public static void Log(object message, Object context)
        {
            Log(message);
        }

        public static void LogWarning(object message)
        {
            Engine.Log(LogType.Warning, Convert.ToString(message), Environment.StackTrace);
        }

        public static void LogWarning(object message, Object context)
        {
            LogWarning(message);
        }

        public static void LogError(object message)
        {
            Engine.Log(LogType.Error, Convert.ToString(message), Environment.StackTrace);
        }

        public static void LogError(object message, Object context)
        {
            LogError(message);
        }

        public static void LogException(Exception exception)
        {
            Engine.Log(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace);
        }
    }

    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }
}
