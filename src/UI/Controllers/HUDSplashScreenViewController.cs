using UI.Presenters;
using UnityEngine;

namespace UI.Controllers
{
	/// <summary>
	/// The loading screen shown from boot until the bedroom opens. Hiding destroys it for good;
	/// SplashScreenView is null from then on. Once the title data is in, it shows a random tip.
	/// </summary>
	public class HUDSplashScreenViewController : HUDBaseController
	{
		public HUDSplashScreenViewController()
		{
			InstantiateHud(UIPaths.KHUDSplashScreenView);
		}

		public static HUDSplashScreenViewController Create()
		{
			return new HUDSplashScreenViewController();
		}

		public BaseViewPresenter SplashScreenView
		{
			get { return HudView; }
		}

		public void ShowTip(TipDataModel tip)
		{
			if (HudView != null && tip != null)
			{
				((HUDSplashScreenViewPresenter)HudView).TipLabel.text = LocalizationManager.Instance.GetLocalizedEntry(tip.DisplayDescription);
			}
		}

		public override void Hide()
		{
			if (HudView == null)
			{
				return;
			}

			HudView.Hide(() => {
				GameObject.Destroy(HudView.gameObject);
				HudView = null;
			});
			GUIManager.Instance.UnregisterViewController(this);
		}
	}
}
