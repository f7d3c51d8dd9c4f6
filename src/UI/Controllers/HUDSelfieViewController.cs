using UI.Presenters;
using UnityEngine;

namespace UI.Controllers
{
	/// <summary>
	/// The selfie button. The native share plugin captures the screen and shares it with a caption;
	/// it reports the outcome to GameEngine.ShareImage through UnitySendMessage.
	/// </summary>
	public class HUDSelfieViewController : HUDBaseController
	{
		public HUDSelfieViewController()
		{
			InstantiateHud(UIPaths.KHUDSelfieView);
			HudView.gameObject.SetActive(false);
			((HUDSelfieViewPresenter)HudView).ShareButton.ButtonClicked += (s, e) => Share();
		}

		public static HUDSelfieViewController Create()
		{
			return new HUDSelfieViewController();
		}

		private void Share()
		{
			AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			activity.Call("shareImage", LocalizationManager.Instance.GetLocalizedEntry("$share.selfie.text"), GameEngine.Instance.name);
		}
	}
}
