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

        /// <summary>A point inside the circle of radius 1, uniform over its area.</summary>
        public static Vector2 insideUnitCircle
        {
            get
            {
                double radius = System.Math.Sqrt(value);
                double angle = value * 2.0 * System.Math.PI;
                return new Vector2((float)(radius * System.Math.Cos(angle)), (float)(radius * System.Math.Sin(angle)));
            }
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
