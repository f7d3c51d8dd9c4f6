using System;

namespace Utils
{
	public static class TimeUtils
	{
		/// <summary>
		/// Now, in whole seconds since 1970-01-01 UTC.
		/// </summary>
		public static long Timestamp
		{
			get { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }
		}
	}
}
