// Stand-in for the Unity engine: Random.
namespace UnityEngine
{
	public static class Random
	{
		static readonly System.Random source = new System.Random();

		public static float value => (float)source.NextDouble();

		public static float Range(float min, float max) => min + (max - min) * (float)source.NextDouble();

		// As in Unity: max is exclusive, and min is returned when max <= min.
		public static int Range(int min, int max) => max <= min ? min : source.Next(min, max);
	}
}
