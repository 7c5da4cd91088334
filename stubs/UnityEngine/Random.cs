// Stand-in for the Unity engine: Random, seeded the same every start so runs repeat.
namespace UnityEngine
{
	public static class Random
	{
		internal static System.Random _random = new System.Random(0);

		// min inclusive, max exclusive
		public static int Range(int min, int max) {
			return max <= min ? min : _random.Next(min, max);
		}

		// min and max inclusive
		public static float Range(float min, float max) {
			return min + (float)_random.NextDouble() * (max - min);
		}
	}
}
