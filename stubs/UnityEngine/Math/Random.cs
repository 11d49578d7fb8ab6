// Stand-in for UnityEngine's Random (headless; see README). Seeded from the clock; InitState makes it repeatable.
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random rng = new System.Random();

        public static void InitState(int seed) { rng = new System.Random(seed); }

        // [0, 1], both ends included.
        public static float value { get { return (float)(rng.Next() / (double)(int.MaxValue - 1)); } }

        // Both ends included.
        public static float Range(float min, float max) { return min + (max - min) * value; }

        // max excluded; min when they are equal; counts down when max < min.
        public static int Range(int min, int max)
        {
            if (max > min) return min + (int)(rng.NextDouble() * ((long)max - min));
            if (max < min) return min - (int)(rng.NextDouble() * ((long)min - max));
            return min;
        }

        public static Vector2 insideUnitCircle {
            get {
                float a = Range(0f, 2f * Mathf.PI), r = Mathf.Sqrt(value);
                return new Vector2(Mathf.Cos(a) * r, Mathf.Sin(a) * r);
            }
        }
    }
}
