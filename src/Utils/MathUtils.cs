namespace Utils
{
	public static class MathUtils
	{
		/// <summary>
		/// value's place between fromMin and fromMax, carried to the same place between toMin and
		/// toMax (not clamped).
		/// </summary>
		public static float Map(float value, float fromMin, float fromMax, float toMin, float toMax)
		{
			return toMin + (value - fromMin) * (toMax - toMin) / (fromMax - fromMin);
		}

		/// <summary>
		/// value folded into [min, max), e.g. an angle of 370 into [0, 360) gives 10.
		/// </summary>
		public static float Wrap(float value, float min, float max)
		{
			float range = max - min;
			float offset = (value - min) % range;
			return (offset < 0 ? offset + range : offset) + min;
		}

		public static long Clamp(long value, long min, long max)
		{
			return value < min ? min : (value > max ? max : value);
		}
	}
}
