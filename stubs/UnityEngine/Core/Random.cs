// Stand-in for Unity (UnityEngine): Random, seedable so runs repeat.
namespace UnityEngine
{
    public static class Random
    {
        /// <summary>
        /// Seeded with 0, so every run repeats the same numbers, unlike Unity's varying seed.
        /// </summary>
        private static System.Random generator = new System.Random(0);

        public static void InitState(int seed)
        {
            generator = new System.Random(seed);
        }

        public static float value
        {
            get { return (float)generator.NextDouble(); }
        }

        public static float Range(float min, float max)
        {
            return min + (float)generator.NextDouble() * (max - min);
        }

        public static int Range(int min, int max)
        {
            return max <= min ? min : generator.Next(min, max);
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = generator.NextDouble() * 2.0 * System.Math.PI;
                double radius = System.Math.Sqrt(generator.NextDouble());
                return new Vector2((float)(radius * System.Math.Cos(angle)), (float)(radius * System.Math.Sin(angle)));
            }
        }
    }
}
