namespace Utils
{
	public static class DebugExtensions
	{
		/// <summary>
		/// Logs an error where a required object is missing (a destroyed engine object counts as
		/// missing) and hands the object on unchanged.
		/// </summary>
		public static T BreakIfNull<T>(this T obj, string message = null) where T : class
		{
			UnityEngine.Object engineObject = obj as UnityEngine.Object;
			if (obj == null || (engineObject is object && engineObject == null))
			{
				DebugLog.Error("[BreakIfNull] Missing {0}{1}", typeof(T).Name, message == null ? string.Empty : ": " + message);
			}
			return obj;
		}
	}
}
