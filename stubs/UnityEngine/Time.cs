// Stand-in for the engine's Time (UnityEngine): the clock the host's player loop advances.
namespace UnityEngine
{
    public static class Time
    {
        internal static double now;
        internal static float frameDelta = 0.02f, fixedStep = 0.02f;
        internal static bool inFixed;
        internal static int frames;

        public static float time { get { return (float)now; } }
        public static float deltaTime { get { return inFixed ? fixedStep : frameDelta; } }
        public static float fixedDeltaTime { get { return fixedStep; } set { fixedStep = value; } }
        public static int frameCount { get { return frames; } }
        /// <summary>
        /// Equal to game time in this stub, unlike Unity, where it follows the real clock.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)now; } }

        internal static void Reset()
        {
            now = 0;
            frames = 0;
            frameDelta = fixedStep = 0.02f;
            inFixed = false;
        }
    }
}
