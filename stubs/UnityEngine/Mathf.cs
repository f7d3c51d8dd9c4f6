// Stand-in for the Unity engine: Mathf.
using System;

namespace UnityEngine
{
	public struct Mathf
	{
		public const float Rad2Deg = (float)(180.0 / Math.PI);

		public static float Abs(float f) => Math.Abs(f);

		public static bool Approximately(float a, float b) =>
			Math.Abs(b - a) < Math.Max(1e-6f * Math.Max(Math.Abs(a), Math.Abs(b)), float.Epsilon * 8f);

		public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);

		public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;

		public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;

		public static float Clamp01(float value) => Clamp(value, 0f, 1f);

		public static int FloorToInt(float f) => (int)Math.Floor(f);

		public static int RoundToInt(float f) => (int)Math.Round(f);

		public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);

		public static float LerpAngle(float a, float b, float t)
		{
			float delta = Repeat(b - a, 360f);
			if (delta > 180f)
			{
				delta -= 360f;
			}
			return a + delta * Clamp01(t);
		}

		public static float Max(float a, float b) => a > b ? a : b;

		public static float Min(float a, float b) => a < b ? a : b;

		public static float MoveTowards(float current, float target, float maxDelta) =>
			Math.Abs(target - current) <= maxDelta ? target : current + Math.Sign(target - current) * maxDelta;

		/// <summary>
		/// Private here, while Unity's Mathf.Repeat is public; the formula matches Unity's.
		/// </summary>
		static float Repeat(float t, float length) => Clamp(t - (float)Math.Floor(t / length) * length, 0f, length);
	}
}
