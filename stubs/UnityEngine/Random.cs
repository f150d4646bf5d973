// Stand-in for the Unity engine (UnityEngine) random numbers: plain working form so the app's scripts run; not Unity's code.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = new System.Random();

        // Tests may seed for repeatable runs.
        public static void InitState(int seed)
        {
            rng = new System.Random(seed);
        }

        // In [0, 1], both ends included.
        public static float value
        {
            get { return (float)(rng.Next(0, 16777217) / 16777216.0); }
        }

        // Max excluded; returns min when max <= min.
        public static int Range(int min, int max)
        {
            if (max <= min)
                return min;
            return rng.Next(min, max);
        }

        // Both ends included.
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }
    }
}
