// Stand-in for UnityEngine.Time (Unity engine): driven by the frame loop in Engine.
namespace UnityEngine
{
    public static class Time
    {
        static float levelLoadTime;

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// Follows the simulated frame clock in this stub; Unity reads the real clock, which also
        /// moves on within a frame.
        /// </summary>
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; }
        public static float fixedDeltaTime { get; set; }

        static Time()
        {
            Reset();
        }

        internal static void Reset()
        {
            time = 0f;
            unscaledTime = 0f;
            deltaTime = 0f;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
            levelLoadTime = 0f;
        }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledTime += dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
        }

        internal static void LevelLoaded()
        {
            levelLoadTime = time;
        }
    }
}
