// Stand-in for the BeldaVel library: FloatExtensions, range tests on floats (bounds included).
namespace BeldaVel
{
	public static class FloatExtensions
	{
		public static bool IsWithin(this float value, float min, float max)
		{
			return value >= min && value <= max;
		}

		public static bool Between(this float value, float min, float max)
		{
			return value.IsWithin(min, max);
		}
	}
}
