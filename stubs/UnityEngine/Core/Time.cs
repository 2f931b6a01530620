// Stand-in for Unity's UnityEngine.Time: game time advanced by EngineLoop, a fixed step per frame.
namespace UnityEngine
{
    public static class Time
    {
        static double now;
        static double unscaled;
        static double levelStart;

        public static float time { get { return (float)now; } }

        public static float deltaTime { get; private set; }

        public static float unscaledTime { get { return (float)unscaled; } }

        public static float unscaledDeltaTime { get; private set; }

        /// <summary>
        /// Unity gives wall-clock time here. This stub gives the summed unscaled frame steps, so
        /// the value only moves when EngineLoop advances a frame.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)unscaled; } }

        public static float timeSinceLevelLoad { get { return (float)(now - levelStart); } }

        public static float fixedDeltaTime
        {
            get { return EngineLoop.FixedStep; }
            set { EngineLoop.FixedStep = value; }
        }

        public static float timeScale { get; set; } = 1f;

        public static int frameCount { get; private set; }

        internal static void Advance(float step)
        {
            frameCount++;
            unscaledDeltaTime = step;
            deltaTime = step * timeScale;
            now += deltaTime;
            unscaled += step;
        }

        internal static void LevelLoaded() { levelStart = now; }

        internal static void Reset()
        {
            now = unscaled = levelStart = 0;
            deltaTime = unscaledDeltaTime = 0f;
            timeScale = 1f;
            frameCount = 0;
        }
    }
}
