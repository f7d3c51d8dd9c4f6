// Stand-in for OpenIAB: OpenIAB_Android, the store names on Android.
namespace OnePF
{
	public class OpenIAB_Android
	{
		public const string STORE_GOOGLE = "com.google.play";
	}
}
