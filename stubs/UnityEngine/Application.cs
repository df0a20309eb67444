// Stand-in for UnityEngine.Application (Unity engine): scene loads go to Engine's registered scenes.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        static readonly string dataFolder = Path.Combine(Path.GetTempPath(), "Program", "persistent");

        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;
        static LogCallback registeredCallback;

        public static int loadedLevel { get; internal set; }
        public static string loadedLevelName { get; internal set; }
        static RuntimePlatform runningOn = RuntimePlatform.WindowsPlayer;

        /// <summary>A Windows player, unless a test's own call (RunOn) names another device.</summary>
        public static RuntimePlatform platform { get { return runningOn; } }

        /// <summary>Test-only: the device the program runs on from now. Nothing in src/ or host/ calls it.</summary>
        public static void RunOn(RuntimePlatform device)
        {
            runningOn = device;
        }

        /// <summary>
        /// Fixed values here; Unity reports whether the code runs in the editor and whether it is
        /// in play mode.
        /// </summary>
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; }
        /// <summary>
        /// Fixed values; Unity reads the device's language and its current network state.
        /// </summary>
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(dataFolder);
                return dataFolder;
            }
        }

        public static void LoadLevel(string name)
        {
            Engine.RequestLoad(name, false, null);
        }

        public static void LoadLevel(int index)
        {
            Engine.RequestLoad(Engine.SceneName(index), false, null);
        }

        public static void LoadLevelAdditive(string name)
        {
            Engine.RequestLoad(name, true, null);
        }

        public static AsyncOperation LoadLevelAdditiveAsync(string name)
        {
            var op = new AsyncOperation();
            Engine.RequestLoad(name, true, op);
            return op;
        }

        public static void Quit()
        {
            // Only logs and sets Engine.QuitRequested; Unity's Quit ends the player itself.
            Debug.Log("Application.Quit");
            Engine.QuitRequested = true;
        }

        public static void OpenURL(string url)
        {
            // Only logs the link; Unity opens it.
            Debug.Log("Application.OpenURL " + url);
        }

        internal static void RaiseLog(string message, string stackTrace, LogType type)
        {
            if (logMessageReceived != null)
                logMessageReceived(message, stackTrace, type);
            if (registeredCallback != null)
                registeredCallback(message, stackTrace, type);
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        WP8Player = 20
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2
    }

    public enum SystemLanguage
    {
        English = 10,
        Unknown = 42
    }
}
