// Stand-in for the Unity engine: SystemInfo (the device id is made once per save folder and kept there; the rest is this machine).
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier
		{
			get
			{
				string file = Path.Combine(UnityHost.DataFolder, "device_id.txt");
				if (File.Exists(file))
				{
					string id = File.ReadAllText(file).Trim();
					if (id.Length > 0)
						return id;
				}
				string made = Guid.NewGuid().ToString("N");
				File.WriteAllText(file, made);
				return made;
			}
		}

		public static string deviceName => Environment.MachineName;

		public static string deviceModel
		{
			get
			{
				const string dmi = "/sys/devices/virtual/dmi/id/product_name";
				string model = "";
				try
				{
					if (File.Exists(dmi))
						model = File.ReadAllText(dmi).Trim();
				}
				catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
				{
				}
				return model.Length > 0 ? model : RuntimeInformation.OSArchitecture + " " + RuntimeInformation.OSDescription;
			}
		}

		/// <summary>
		/// deviceType is fixed at Desktop in this stub, while Unity reports the kind of device it
		/// runs on, such as Handheld on a phone.
		/// </summary>
		public static DeviceType deviceType => DeviceType.Desktop;

		public static string operatingSystem => RuntimeInformation.OSDescription;
	}
}
