// Stand-in for the Fyber ads SDK: Ad, an available ad; Start reports started on the next frame and finished (OK, CLOSE_FINISHED) on the one after.
using UnityEngine;

namespace FyberPlugin
{
	public class Ad
	{
		public AdFormat AdFormat { get; private set; }

		private readonly bool notifyUserOnCompletion;

		internal Ad(AdFormat format, bool notifyUserOnCompletion)
		{
			AdFormat = format;
			this.notifyUserOnCompletion = notifyUserOnCompletion;
		}

		public void Start()
		{
			UnityHost.Post(() =>
			{
				FyberCallback.RaiseAdStarted(this);
				UnityHost.Post(() =>
				{
					if (notifyUserOnCompletion)
						Debug.Log("[Fyber] toast to the user: the video is complete");
					FyberCallback.RaiseAdFinished(new AdResult(AdFormat, AdStatus.OK, "CLOSE_FINISHED"));
				});
			});
		}

		internal static void Request(AdFormat format, bool notifyUserOnCompletion)
		{
			UnityHost.Post(() =>
			{
				if (Fyber.Started)
					FyberCallback.RaiseAdAvailable(new Ad(format, notifyUserOnCompletion));
				else
					FyberCallback.RaiseRequestFail(new RequestError("Fyber SDK not started"));
			});
		}
	}
}
