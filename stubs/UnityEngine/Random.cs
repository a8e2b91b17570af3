// Stand-in for the Unity engine: Random, a seeded generator (Engine.Reset reseeds it, so runs are
// repeatable). Range(int, int) excludes max; Range(float, float) includes it.
namespace UnityEngine
{
    public static class Random
    {
        internal const int DefaultSeed = 12345;
        private static System.Random generator = new System.Random(DefaultSeed);

        public static void InitState(int seed)
        {
            generator = new System.Random(seed);
        }

        public static float value
        {
            get { return (float)(generator.Next(0, 16777217) / 16777216.0); }
        }

        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * value;
        }

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            if (minInclusive > maxExclusive) return generator.Next(maxExclusive + 1, minInclusive + 1);
            return generator.Next(minInclusive, maxExclusive);
        }
    }
}
