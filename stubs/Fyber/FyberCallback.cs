// Stand-in for the Fyber ads SDK: FyberCallback, the static events ads report through.
using System;

namespace FyberPlugin
{
	public static class FyberCallback
	{
		/// <summary>
		/// Unlike the SDK, nothing here raises NativeError or AdNotAvailable.
		/// </summary>
		public static event Action<string> NativeError;
		public static event Action<Ad> AdAvailable;
		public static event Action<AdFormat> AdNotAvailable;
		public static event Action<RequestError> RequestFail;
		public static event Action<Ad> AdStarted;
		public static event Action<AdResult> AdFinished;

		internal static void RaiseAdAvailable(Ad ad) => AdAvailable?.Invoke(ad);
		internal static void RaiseRequestFail(RequestError error) => RequestFail?.Invoke(error);
		internal static void RaiseAdStarted(Ad ad) => AdStarted?.Invoke(ad);
		internal static void RaiseAdFinished(AdResult result) => AdFinished?.Invoke(result);
	}
}
