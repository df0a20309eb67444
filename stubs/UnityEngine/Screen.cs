// Stand-in for UnityEngine.Screen (Unity engine): a 1280x720 screen whose resolution SetResolution changes.
namespace UnityEngine
{
    public static class Screen
    {
        static int w = 1280;
        static int h = 720;

        public static int width { get { return w; } }
        public static int height { get { return h; } }
        /// <summary>
        /// Always 96 in this stub; Unity reports the dpi of the actual display.
        /// </summary>
        public static float dpi { get { return 96f; } }
        public static bool fullScreen { get; set; }
        public static int sleepTimeout { get; set; }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            w = width;
            h = height;
            fullScreen = fullscreen;
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }
}
