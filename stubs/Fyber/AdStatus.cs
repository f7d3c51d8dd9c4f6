// Stand-in for the Fyber ads SDK: AdStatus of a finished ad.
namespace FyberPlugin
{
	public enum AdStatus
	{
		OK,
	}
}
