// Stand-in for UnityEngine.Time: a frame clock that Engine.Frame advances by 1/30 s (scaled by timeScale for game time).
namespace UnityEngine
{
    /// <summary>Game and real time as the frames have advanced them.</summary>
    public static class Time
    {
        internal const float FrameSeconds = 1f / 30f;
        internal static double timeD;
        internal static double realtime;
        static float timeScaleValue = 1f;

        public static float time => (float)timeD;

        public static float deltaTime { get; private set; }

        public static int frameCount { get; private set; }

        public static float timeScale
        {
            get => timeScaleValue;
            set => timeScaleValue = value < 0f ? 0f : value;
        }

        /// <summary>Advances the clock by one frame.</summary>
        internal static void Advance()
        {
            frameCount++;
            deltaTime = FrameSeconds * timeScaleValue;
            realtime += FrameSeconds;
            timeD += deltaTime;
        }

        internal static void Reset()
        {
            timeD = 0;
            realtime = 0;
            frameCount = 0;
            deltaTime = 0f;
            timeScaleValue = 1f;
        }
    }
}
