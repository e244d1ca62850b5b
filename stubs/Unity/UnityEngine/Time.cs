// Stand-in for UnityEngine's Time (Unity engine): real clock, read at the start of each frame.
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        private static readonly Stopwatch clock = Stopwatch.StartNew();

        // Seconds since the engine started, as of the start of this frame.
        public static float time { get; private set; }

        // Seconds between the start of the previous frame and the start of this one.
        public static float deltaTime { get; private set; }

        public static int frameCount { get; private set; }

        internal static void Advance()
        {
            float now = (float)clock.Elapsed.TotalSeconds;
            deltaTime = System.Math.Max(now - time, 1e-5f);
            time = now;
            frameCount++;
        }
    }
}
