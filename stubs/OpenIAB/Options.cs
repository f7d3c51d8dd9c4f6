// Stand-in for OpenIAB: Options given to OpenIAB.init.
using System.Collections.Generic;

namespace OnePF
{
	public class Options
	{
		public bool checkInventory;
		public string[] prefferedStoreNames = new string[0];
		public OptionsVerifyMode verifyMode;
		public Dictionary<string, string> storeKeys = new Dictionary<string, string>();
	}
}
