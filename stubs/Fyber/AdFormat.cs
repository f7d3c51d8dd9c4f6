// Stand-in for the Fyber ads SDK: AdFormat.
namespace FyberPlugin
{
	public enum AdFormat
	{
		INTERSTITIAL,
		REWARDED_VIDEO,
	}
}
