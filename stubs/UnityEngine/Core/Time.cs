// Stand-in for UnityEngine's Time (engine not available here): fixed 1/60 s frames driven by Engine.Step.
namespace UnityEngine
{
    public static class Time
    {
        internal const float FrameStep = 1f / 60f;

        internal static double s_Time;
        internal static double s_UnscaledTime;
        internal static double s_Realtime;
        internal static double s_FixedTime;
        internal static double s_FixedUnscaledTime;
        internal static float s_DeltaTime;
        internal static float s_UnscaledDeltaTime;
        internal static float s_TimeScale = 1f;
        /// <summary>
        /// Unity's default fixed timestep is 0.02 s (50 Hz), whereas this stub starts at 1/60 s, so
        /// fixed-step code runs more often per second than in a default Unity project.
        /// </summary>
        internal static float s_FixedDeltaTime = 1f / 60f;
        internal static float s_FixedUnscaledDeltaTime = 1f / 60f;
        internal static int s_FrameCount;
        internal static bool s_InFixedStep;

        internal static void ResetState()
        {
            s_Time = 0;
            s_UnscaledTime = 0;
            s_Realtime = 0;
            s_FixedTime = 0;
            s_FixedUnscaledTime = 0;
            s_DeltaTime = 0f;
            s_UnscaledDeltaTime = 0f;
            s_TimeScale = 1f;
            s_FixedDeltaTime = 1f / 60f;
            s_FixedUnscaledDeltaTime = 1f / 60f;
            s_FrameCount = 0;
            s_InFixedStep = false;
        }

        public static float timeScale
        {
            get { return s_TimeScale; }
            set
            {
                if (value < 0f)
                {
                    Debug.LogError("Time.timeScale can't be negative.");
                    return;
                }
                s_TimeScale = value;
            }
        }

        public static float deltaTime
        {
            get { return s_InFixedStep ? s_FixedDeltaTime : s_DeltaTime; }
        }

        public static float unscaledDeltaTime
        {
            get { return s_InFixedStep ? s_FixedUnscaledDeltaTime : s_UnscaledDeltaTime; }
        }

        public static float fixedDeltaTime
        {
            get { return s_FixedDeltaTime; }
            set { s_FixedDeltaTime = value > 0.0001f ? value : 0.0001f; }
        }

        public static float fixedUnscaledDeltaTime
        {
            get { return s_FixedUnscaledDeltaTime; }
        }

        public static float time
        {
            get { return (float)(s_InFixedStep ? s_FixedTime : s_Time); }
        }

        public static float unscaledTime
        {
            get { return (float)(s_InFixedStep ? s_FixedUnscaledTime : s_UnscaledTime); }
        }

        public static int frameCount
        {
            get { return s_FrameCount; }
        }
    }
}
