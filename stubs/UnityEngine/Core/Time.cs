// Stand-in for the Unity engine (UnityEngine): Time, advanced by Engine.Step.
namespace UnityEngine
{
    /// <summary>Frame clock; the host advances it with Engine.Step.</summary>
    public static class Time
    {
        internal static double timeValue;
        internal static double fixedTimeValue;
        internal static double unscaledTimeValue;
        internal static double realtimeValue;
        internal static double levelLoadTime;
        internal static float scaledDelta;
        internal static bool inFixedStep;

        public static float time => (float)(inFixedStep ? fixedTimeValue : timeValue);
        public static float deltaTime => inFixedStep ? fixedDeltaTime : scaledDelta;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedTime => (float)fixedTimeValue;
        /// <summary>
        /// Any value is stored as given, including negative values; Unity instead rejects a
        /// timeScale outside 0 to 100 with an error.
        /// </summary>
        public static float timeScale { get; set; } = 1f;
        public static float unscaledTime => (float)unscaledTimeValue;
        public static float unscaledDeltaTime { get; internal set; }
        public static float realtimeSinceStartup => (float)realtimeValue;
        public static int frameCount { get; internal set; }
        public static float smoothDeltaTime { get; internal set; }
        public static float timeSinceLevelLoad => (float)(timeValue - levelLoadTime);

        internal static void Clear()
        {
            timeValue = 0d;
            fixedTimeValue = 0d;
            unscaledTimeValue = 0d;
            realtimeValue = 0d;
            levelLoadTime = 0d;
            scaledDelta = 0f;
            inFixedStep = false;
            fixedDeltaTime = 0.02f;
            timeScale = 1f;
            unscaledDeltaTime = 0f;
            frameCount = 0;
            smoothDeltaTime = 0f;
        }
    }
}
