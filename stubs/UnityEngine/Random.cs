// Stand-in for Unity's API: Random. Not the engine; lets the game's scripts run.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = new System.Random();

        // The host may fix the seed so a run repeats.
        internal static void InitState(int seed) { rng = new System.Random(seed); }

        public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }

        public static int Range(int min, int max) { return max > min ? min + rng.Next(max - min) : max < min ? min - rng.Next(min - max) : min; }

        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    var v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    if (v.sqrMagnitude <= 1f) return v;
                }
            }
        }
    }
}
