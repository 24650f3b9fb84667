// Stand-in for the Unity engine (UnityEngine core): the game clock, advanced by the stand-in frame loop.
namespace UnityEngine
{
    public static class Time
    {
        internal const float FrameStep = 1f / 60f;
        static float frameDelta;
        internal static float fixedAccum;
        internal static bool inFixed;
        public static float deltaTime => inFixed ? fixedDeltaTime : frameDelta;
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;

        /// <summary>
        /// Each frame counts as exactly 1/60 s, and unlike Unity, unscaledTime and
        /// realtimeSinceStartup follow these steps, not the real clock.
        /// </summary>
        internal static void Advance()
        {
            frameCount++;
            frameDelta = FrameStep * timeScale;
            time += frameDelta;
            fixedAccum += frameDelta;
            unscaledTime += FrameStep;
            realtimeSinceStartup += FrameStep;
        }

        internal static void ResetClock()
        {
            frameDelta = fixedAccum = time = unscaledTime = realtimeSinceStartup = 0f;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }
}
