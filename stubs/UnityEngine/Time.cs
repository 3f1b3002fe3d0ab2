// Stand-in for UnityEngine.Time: advanced only by EngineHost.RunFrame (simulated, repeatable time).
namespace UnityEngine
{
    public static class Time
    {
        static float scale = 1f, now, delta, unscaledNow, unscaledDelta, fixedNow;
        static bool inFixed;
        internal static bool inEndPhase;

        public static float time { get { return inFixed ? fixedNow : now; } }
        public static float deltaTime { get { return inFixed ? fixedDeltaTime : delta; } }
        public static float unscaledTime { get { return unscaledNow; } }
        public static float unscaledDeltaTime { get { return unscaledDelta; } }
        /// <summary>
        /// Simulated in this stub: it returns the summed frame steps, not wall-clock seconds as in
        /// Unity.
        /// </summary>
        public static float realtimeSinceStartup { get { return unscaledNow; } }
        public static float fixedTime { get { return fixedNow; } }
        public static float fixedDeltaTime { get; set; }
        public static int frameCount { get; private set; }

        public static float timeScale
        {
            get { return scale; }
            set { scale = value < 0f ? 0f : value; }
        }

        static Time() { fixedDeltaTime = 0.02f; }

        internal static void BeginFrame(float dt)
        {
            frameCount++;
            unscaledDelta = dt;
            unscaledNow += dt;
            delta = dt * scale;
            now += delta;
        }

        internal static void BeginFixed() { inFixed = true; fixedNow += fixedDeltaTime; }
        internal static void EndFixed() { inFixed = false; }

        internal static void Reset()
        {
            scale = 1f;
            now = delta = unscaledNow = unscaledDelta = fixedNow = 0f;
            inFixed = inEndPhase = false;
            frameCount = 0;
            fixedDeltaTime = 0.02f;
        }
    }
}
