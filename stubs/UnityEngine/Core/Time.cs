// Stand-in for Unity (UnityEngine): Time, on a fixed 60 frames per simulated second.
namespace UnityEngine
{
    public static class Time
    {
        internal const float FrameSeconds = 1f / 60f;
        internal static double now;
        internal static double unscaledNow;
        internal static double fixedNow;
        internal static bool inFixedStep;

        public static float time
        {
            get { return (float)(inFixedStep ? fixedNow : now); }
        }

        public static float deltaTime
        {
            get { return inFixedStep ? fixedDeltaTime : FrameSeconds * timeScale; }
        }

        public static float unscaledDeltaTime
        {
            get { return FrameSeconds; }
        }

        public static float unscaledTime
        {
            get { return (float)unscaledNow; }
        }

        public static float realtimeSinceStartup
        {
            // This returns simulated unscaled time, which grows by 1/60 s per frame, where Unity
            // reads the real clock.
            get { return (float)unscaledNow; }
        }

        private static float scale = 1f;

        // A negative scale is ignored, as Unity does: the last valid one stays.
        public static float timeScale
        {
            get { return scale; }
            set
            {
                if (value >= 0f)
                {
                    scale = value;
                }
            }
        }

        public static float fixedDeltaTime { get; set; } = 1f / 60f;

        public static float maximumDeltaTime { get; set; } = 0.3333333f;

        internal static void Advance()
        {
            now += FrameSeconds * timeScale;
            unscaledNow += FrameSeconds;
        }

        internal static void Reset()
        {
            now = 0;
            unscaledNow = 0;
            fixedNow = 0;
            inFixedStep = false;
            timeScale = 1f;
            fixedDeltaTime = 1f / 60f;
            maximumDeltaTime = 0.3333333f;
        }
    }
}
