// Stand-in for the Unity engine (UnityEngine): plain working form so the app's scripts run; not Unity's code.
namespace UnityEngine
{
    // Advanced by EngineHost.Step.
    public static class Time
    {
        internal static double timeD;
        internal static double unscaledTimeD;
        static float scale = 1f;

        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get { return (float)timeD; } }
        public static float unscaledTime { get { return (float)unscaledTimeD; } }
        public static float timeScale { get { return scale; } set { scale = value < 0f ? 0f : value; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; internal set; }

        internal static void Reset()
        {
            timeD = 0;
            unscaledTimeD = 0;
            scale = 1f;
            deltaTime = 0f;
            unscaledDeltaTime = 0f;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
        }
    }
}
