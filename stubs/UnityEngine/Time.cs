// Stand-in for UnityEngine's Time (Unity engine): simulated clock that EngineLoop advances by a fixed delta each frame; deterministic.
namespace UnityEngine
{
    public static class Time
    {
        internal static double s_Time;
        internal static double s_UnscaledTime;
        internal static double s_Realtime;
        internal static double s_FixedTime;
        internal static double s_FixedAccumulator;
        internal static double s_LevelLoadTime;
        internal static bool s_InFixedStep;
        private static float s_DeltaTime;
        private static float s_UnscaledDeltaTime;
        private static float s_TimeScale = 1f;
        private static float s_FixedDeltaTime = 1f / 30f;
        private static int s_FrameCount;

        public static float deltaTime
        {
            get { return s_InFixedStep ? s_FixedDeltaTime : s_DeltaTime; }
        }

        public static float smoothDeltaTime
        {
            // No smoothing: this is the last frame's scaled delta, where Unity averages delta time
            // over recent frames.
            get { return s_DeltaTime; }
        }

        public static float unscaledDeltaTime
        {
            get { return s_UnscaledDeltaTime; }
        }

        public static float fixedDeltaTime
        {
            get { return s_FixedDeltaTime; }
            set { s_FixedDeltaTime = value; }
        }

        public static float time
        {
            get { return (float)(s_InFixedStep ? s_FixedTime : s_Time); }
        }

        public static float fixedTime
        {
            get { return (float)s_FixedTime; }
        }

        public static float unscaledTime
        {
            get { return (float)s_UnscaledTime; }
        }

        public static float realtimeSinceStartup
        {
            get { return (float)s_Realtime; }
        }

        public static float timeSinceLevelLoad
        {
            get { return (float)(s_Time - s_LevelLoadTime); }
        }

        public static int frameCount
        {
            get { return s_FrameCount; }
        }

        public static float timeScale
        {
            get { return s_TimeScale; }
            set { s_TimeScale = value < 0f ? 0f : value; }
        }

        internal static void BeginFrame(float delta)
        {
            s_FrameCount++;
            s_UnscaledDeltaTime = delta;
            s_DeltaTime = delta * s_TimeScale;
            s_Time += s_DeltaTime;
            s_UnscaledTime += delta;
            // Real time moves by the same simulated delta as the rest of the clock, not by the
            // wall clock, so it stands still between frames, unlike Unity.
            s_Realtime += delta;
            s_FixedAccumulator += s_DeltaTime;
        }

        internal static void Reset(float fixedDelta)
        {
            s_Time = 0;
            s_UnscaledTime = 0;
            s_Realtime = 0;
            s_FixedTime = 0;
            s_FixedAccumulator = 0;
            s_LevelLoadTime = 0;
            s_InFixedStep = false;
            s_DeltaTime = 0f;
            s_UnscaledDeltaTime = 0f;
            s_TimeScale = 1f;
            s_FixedDeltaTime = fixedDelta;
            s_FrameCount = 0;
        }
    }
}
