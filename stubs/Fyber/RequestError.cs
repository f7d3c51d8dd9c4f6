// Stand-in for the Fyber ads SDK: RequestError, why an ad request failed.
namespace FyberPlugin
{
	public class RequestError
	{
		public string Description { get; private set; }

		internal RequestError(string description)
		{
			Description = description;
		}
	}
}
