// Stand-in for SRF (StompyRobot framework): SRFFloatExtensions, approximate float comparisons.
using System;

namespace SRF
{
	public static class SRFFloatExtensions
	{
		public static bool Approx(this float f, float f2)
		{
			return Math.Abs(f2 - f) < Math.Max(1E-06f * Math.Max(Math.Abs(f), Math.Abs(f2)), float.Epsilon * 8f);
		}

		public static bool ApproxZero(this float f)
		{
			return f.Approx(0f);
		}
	}
}
