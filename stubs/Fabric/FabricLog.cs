// Stand-in for the Fabric kits: one log line per call, naming the call and its arguments.
using System.Collections.Generic;
using System.Linq;

namespace Fabric
{
	internal static class FabricLog
	{
		internal static void Write(string kit, string call, params object[] args)
		{
			UnityEngine.Debug.Log(string.Format("[Fabric {0}] {1}({2})", kit, call, string.Join(", ", args.Select(Format))));
		}

		private static string Format(object value)
		{
			if (value == null)
				return "null";
			Dictionary<string, object> attributes = value as Dictionary<string, object>;
			if (attributes != null)
				return "{" + string.Join(", ", attributes.Select(kv => kv.Key + "=" + Format(kv.Value))) + "}";
			if (value is string)
				return "\"" + value + "\"";
			return System.Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}
