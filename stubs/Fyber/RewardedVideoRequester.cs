// Stand-in for the Fyber ads SDK: RewardedVideoRequester; a rewarded video becomes available on the next frame.
namespace FyberPlugin
{
	public class RewardedVideoRequester
	{
		private bool notifyUserOnCompletion = true;

		public static RewardedVideoRequester Create()
		{
			return new RewardedVideoRequester();
		}

		public RewardedVideoRequester NotifyUserOnCompletion(bool notifyUserOnCompletion)
		{
			this.notifyUserOnCompletion = notifyUserOnCompletion;
			return this;
		}

		public void Request()
		{
			Ad.Request(AdFormat.REWARDED_VIDEO, notifyUserOnCompletion);
		}
	}
}
