// Stand-in for Unity's UnityEngine.Time: frame time kept by the engine loop (EngineLoop.cs). Every frame lasts
// 1/60 s of unscaled time, so runs repeat exactly; deltaTime is that times timeScale.
namespace UnityEngine
{
    /// <summary>
    /// Frame clock that BeginFrame advances once per frame. Unlike Unity, every frame is exactly
    /// 1/60 s of unscaled time.
    /// </summary>
    public static class Time
    {
        internal const float FrameSeconds = 1f / 60f;

        static float s_DeltaTime;
        static float s_UnscaledDeltaTime;
        internal static float s_FixedAccumulator;
        internal static bool s_InFixedTimeStep;

        public static float timeScale { get; set; } = 1f;
        public static float deltaTime => s_InFixedTimeStep ? fixedDeltaTime : s_DeltaTime;
        public static float unscaledDeltaTime => s_UnscaledDeltaTime;
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// Unlike Unity, where this reads the real clock, it gives the same simulated time as
        /// unscaledTime.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }

        internal static void BeginFrame()
        {
            frameCount++;
            s_UnscaledDeltaTime = FrameSeconds;
            s_DeltaTime = FrameSeconds * timeScale;
            unscaledTime += s_UnscaledDeltaTime;
            time += s_DeltaTime;
        }

        internal static void ResetState()
        {
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
            s_DeltaTime = 0f;
            s_UnscaledDeltaTime = 0f;
            s_FixedAccumulator = 0f;
            s_InFixedTimeStep = false;
            time = 0f;
            unscaledTime = 0f;
            frameCount = 0;
        }
    }
}
