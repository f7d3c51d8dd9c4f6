// Stand-in for Fabric Crashlytics: Crashlytics, each call writes one log line.
namespace Fabric.Crashlytics
{
	public class Crashlytics
	{
		public static void SetDebugMode(bool debugMode)
		{
			FabricLog.Write("Crashlytics", "SetDebugMode", debugMode);
		}

		public static void SetKeyValue(string key, string value)
		{
			FabricLog.Write("Crashlytics", "SetKeyValue", key, value);
		}

		public static void SetUserIdentifier(string identifier)
		{
			FabricLog.Write("Crashlytics", "SetUserIdentifier", identifier);
		}
	}
}
