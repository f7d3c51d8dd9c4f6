// Stand-in for the Unity engine: Debug (log lines on standard output).
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}

		public static void LogWarning(object message)
		{
			Console.WriteLine("WARNING: " + message);
		}

		public static void LogError(object message)
		{
			Console.WriteLine("ERROR: " + message);
		}

		internal static void LogException(Exception exception)
		{
			Console.WriteLine("EXCEPTION: " + exception);
		}
	}
}
