// Stand-in for Unity's Time: advanced by the stand-in's frame loop with the real time between frames.
namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }

        public static float deltaTime { get; private set; }

        public static float unscaledTime { get; private set; }

        public static float unscaledDeltaTime { get; private set; }

        public static float timeScale { get; set; } = 1f;

        public static float maximumDeltaTime { get; set; } = 0.3333333f;

        public static int frameCount { get; private set; }

        public static float realtimeSinceStartup
        {
            // Counts from the first use of Runtime, not from the start of the player as in Unity.
            get { return (float)Runtime.RealSeconds; }
        }

        internal static void Advance(float realDelta)
        {
            unscaledDeltaTime = realDelta;
            unscaledTime += realDelta;
            deltaTime = realDelta * timeScale;
            time += deltaTime;
            frameCount++;
        }
    }
}
