// Stands in for the engine's Random (static; safe to call from any thread).
namespace UnityEngine
{
    public static class Random
    {
        static readonly System.Random s_Random = new System.Random();

        static double Next()
        {
            lock (s_Random) return s_Random.NextDouble();
        }

        // min and max are both included.
        public static float Range(float min, float max)
        {
            double t;
            lock (s_Random) t = s_Random.Next(0, 1 << 24) / (double)((1 << 24) - 1);
            return (float)(min + (max - min) * t);
        }

        // max is excluded; when max <= min it gives min.
        public static int Range(int min, int max)
        {
            if (max <= min) return min;
            lock (s_Random) return s_Random.Next(min, max);
        }

        // A point spread evenly over the disc of radius 1.
        public static Vector2 insideUnitCircle
        {
            get
            {
                double r = System.Math.Sqrt(Next()), a = Next() * 2.0 * System.Math.PI;
                return new Vector2((float)(r * System.Math.Cos(a)), (float)(r * System.Math.Sin(a)));
            }
        }
    }
}
