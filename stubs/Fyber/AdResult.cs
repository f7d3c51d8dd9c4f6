// Stand-in for the Fyber ads SDK: AdResult, how a shown ad ended.
namespace FyberPlugin
{
	public class AdResult
	{
		public AdFormat AdFormat { get; private set; }
		public AdStatus Status { get; private set; }
		public string Message { get; private set; }

		internal AdResult(AdFormat format, AdStatus status, string message)
		{
			AdFormat = format;
			Status = status;
			Message = message;
		}
	}
}
