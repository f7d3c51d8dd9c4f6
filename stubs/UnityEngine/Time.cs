// Stand-in for the Unity engine: Time (a fixed 1/60 s frame).
namespace UnityEngine
{
	public static class Time
	{
		internal const double FrameSeconds = 1.0 / 60.0;
		internal static double now;

		public static float time => (float)now;
		public static float deltaTime => (float)FrameSeconds;
		public static float fixedDeltaTime => (float)FrameSeconds;

		internal static void Advance()
		{
			now += FrameSeconds;
		}
	}
}
