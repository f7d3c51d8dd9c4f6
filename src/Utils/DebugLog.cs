using UnityEngine;

namespace Utils
{
	/// <summary>
	/// The game's log. The format is applied only when arguments are given, so a message holding
	/// braces (JSON) can be logged as it is.
	/// </summary>
	public static class DebugLog
	{
		public static void Info(string format, params object[] args)
		{
			Debug.Log(Format(format, args));
		}

		public static void Warning(string format, params object[] args)
		{
			Debug.LogWarning(Format(format, args));
		}

		public static void Error(string format, params object[] args)
		{
			Debug.LogError(Format(format, args));
		}

		private static string Format(string format, object[] args)
		{
			return args == null || args.Length == 0 ? format : string.Format(format, args);
		}
	}
}
