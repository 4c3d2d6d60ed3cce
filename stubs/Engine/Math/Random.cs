// Stand-in for the Unity engine: Random.
namespace UnityEngine
{
    /// <summary>The engine's shared random generator, backed by a System.Random.</summary>
    public static class Random
    {
        const int Steps = 1 << 24;

        static System.Random generator = new System.Random();

        /// <summary>A number in 0..1, both ends included.</summary>
        public static float value
        {
            get { return generator.Next(Steps + 1) / (float)Steps; }
        }

        /// <summary>A number from min to max, both included.</summary>
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        /// <summary>An integer from min up to but excluding max; min when max is not above min.</summary>
        public static int Range(int min, int max)
        {
            return max <= min ? min : generator.Next(min, max);
        }

        /// <summary>A point inside the circle of radius 1.</summary>
        public static Vector2 insideUnitCircle
        {
            get
            {
                while (true)
                {
                    Vector2 p = new Vector2((float)generator.NextDouble() * 2f - 1f, (float)generator.NextDouble() * 2f - 1f);
                    if (p.sqrMagnitude <= 1f)
                    {
                        return p;
                    }
                }
            }
        }
    }
}
