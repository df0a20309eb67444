// Stand-in for the Unity engine's SystemInfo and QualitySettings: plain values for a machine that
// draws nothing.
namespace UnityEngine
{
    public static class SystemInfo
    {
        public static string graphicsDeviceVersion { get { return "OpenGL 2.1 (stand-in, draws nothing)"; } }
    }

    public static class QualitySettings
    {
        static int level = 3;

        public static string[] names { get { return new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" }; } }

        public static void SetQualityLevel(int index)
        {
            SetQualityLevel(index, true);
        }

        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            level = Mathf.Clamp(index, 0, names.Length - 1);
        }
    }
}
