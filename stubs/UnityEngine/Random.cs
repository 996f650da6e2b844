// Stand-in for UnityEngine.Random (the engine's random numbers), seeded for repeatable runs.
namespace UnityEngine
{
	public static class Random
	{
		static readonly System.Random rng = new System.Random(0);

		public static float value { get { return (float)rng.NextDouble(); } }

		// Upper bound excluded.
		public static int Range(int min, int max) { return max > min ? rng.Next(min, max) : min; }
	}
}
