// Stand-in for UnityEngine's Random (engine not available here).
using System;

namespace UnityEngine
{
    // One shared pseudo-random stream; a new world (Engine.Reset) starts it from the same seed, so runs repeat.
    public static class Random
    {
        private static System.Random generator = new System.Random();

        internal static void ResetState()
        {
            generator = new System.Random(1);
        }

        // In [0, 1], both ends included.
        public static float value
        {
            get { return (float)(generator.Next(0, 16777217) / 16777216.0); }
        }

        // Integers in [min, max): max excluded. When max <= min, min is returned.
        public static int Range(int min, int max)
        {
            if (max <= min)
            {
                return min;
            }
            return generator.Next(min, max);
        }

        // Floats in [min, max], both ends included.
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = generator.NextDouble() * Math.PI * 2.0;
                double radius = Math.Sqrt(generator.NextDouble());
                return new Vector2((float)(Math.Cos(angle) * radius), (float)(Math.Sin(angle) * radius));
            }
        }
    }
}
