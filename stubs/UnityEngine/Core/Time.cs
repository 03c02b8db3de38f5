// Stand-in for the Unity engine: Time, a simulated clock advanced by the frame loop.
namespace UnityEngine
{
    public static class Time
    {
        internal static double s_Time, s_UnscaledTime, s_FixedTime, s_LevelLoadTime;
        internal static float s_DeltaTime, s_UnscaledDeltaTime;
        internal static int s_FrameCount;
        internal static bool s_InFixed;
        static float s_TimeScale = 1f;

        public static float time => (float)(s_InFixed ? s_FixedTime : s_Time);
        public static float deltaTime => s_InFixed ? fixedDeltaTime : s_DeltaTime;
        public static float unscaledTime => (float)s_UnscaledTime;
        public static float unscaledDeltaTime => s_UnscaledDeltaTime;
        /// <summary>
        /// Unity reads the real clock here, but this stub returns the simulated unscaled time.
        /// </summary>
        public static float realtimeSinceStartup => (float)s_UnscaledTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedTime => (float)s_FixedTime;
        /// <summary>
        /// This is a private constant here, while Unity's maximumDeltaTime can be set.
        /// </summary>
        const float maximumDeltaTime = 1f / 3f;
        public static int frameCount => s_FrameCount;
        public static float timeSinceLevelLoad => (float)(s_Time - s_LevelLoadTime);
        public static float timeScale { get { return s_TimeScale; } set { s_TimeScale = value < 0 ? 0 : value; } }

        internal static void Advance(float frameTime)
        {
            s_FrameCount++;
            s_UnscaledDeltaTime = frameTime;
            s_UnscaledTime += frameTime;
            s_DeltaTime = System.Math.Min(frameTime, maximumDeltaTime) * s_TimeScale;
            s_Time += s_DeltaTime;
        }
        /// <summary>For scene loading: timeSinceLevelLoad counts from now.</summary>
        internal static void MarkLevelLoaded() => s_LevelLoadTime = s_Time;
        internal static void Reset()
        {
            s_Time = s_UnscaledTime = s_FixedTime = s_LevelLoadTime = 0;
            s_DeltaTime = s_UnscaledDeltaTime = 0;
            s_FrameCount = 0;
            s_TimeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }
}
