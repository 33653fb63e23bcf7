// Stand-in for UnityEngine.Time (Unity engine): read from the frame loop of Engine.
namespace UnityEngine
{
    public static class Time
    {
        static float s_DeltaTime, s_UnscaledDeltaTime, s_Time, s_UnscaledTime, s_FixedTime, s_LevelLoadTime;
        static float s_TimeScale = 1f;
        public static float timeScale { get { return s_TimeScale; } set { s_TimeScale = Mathf.Max(0f, value); } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float maximumDeltaTime { get; set; } = 1f / 3f;
        public static float deltaTime { get { return Engine.InFixedStep ? fixedDeltaTime : s_DeltaTime; } }
        public static float unscaledDeltaTime { get { return s_UnscaledDeltaTime; } }
        /// <summary>
        /// Unity smooths this over recent frames; here it equals the unsmoothed deltaTime.
        /// </summary>
        public static float smoothDeltaTime { get { return s_DeltaTime; } }
        public static float time { get { return Engine.InFixedStep ? s_FixedTime : s_Time; } }
        public static float unscaledTime { get { return s_UnscaledTime; } }
        public static float realtimeSinceStartup { get { return s_UnscaledTime; } }
        public static float fixedTime { get { return s_FixedTime; } }
        public static float timeSinceLevelLoad { get { return s_Time - s_LevelLoadTime; } }
        public static int frameCount { get; private set; }

        internal static void BeginFrame(float dt)
        {
            s_UnscaledDeltaTime = dt;
            // maximumDeltaTime does not cap the step here, while Unity clamps deltaTime to it.
            s_DeltaTime = dt * s_TimeScale;
            s_UnscaledTime += dt;
            s_Time += s_DeltaTime;
            frameCount++;
        }
        internal static void BeginFixedStep() { s_FixedTime += fixedDeltaTime; }
        internal static void LevelLoaded() { s_LevelLoadTime = s_Time; }
        internal static void Reset()
        {
            s_DeltaTime = s_UnscaledDeltaTime = s_Time = s_UnscaledTime = s_FixedTime = s_LevelLoadTime = 0f;
            s_TimeScale = 1f; fixedDeltaTime = 0.02f; frameCount = 0;
        }
    }
}
