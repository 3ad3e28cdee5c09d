// Stand-in for the Unity engine: Random (drawn from a generator of the stand-in's own).
namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = new System.Random();

        public static float value => (float)rng.NextDouble();
        /// <summary>Float in [min, max]; int in [min, max).</summary>
        public static float Range(float min, float max) => min + (max - min) * value;
        public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
    }
}
