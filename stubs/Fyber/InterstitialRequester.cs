// Stand-in for the Fyber ads SDK: InterstitialRequester; an interstitial becomes available on the next frame.
namespace FyberPlugin
{
	public class InterstitialRequester
	{
		public static InterstitialRequester Create()
		{
			return new InterstitialRequester();
		}

		public void Request()
		{
			Ad.Request(AdFormat.INTERSTITIAL, false);
		}
	}
}
