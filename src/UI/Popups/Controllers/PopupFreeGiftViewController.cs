using UnityEngine;
using Utils;

namespace UI.Popups.Controllers
{
	/// <summary>
	/// The opened gift: what it holds and a button that claims it. Every gift builds its own
	/// popup, which is destroyed once closed.
	/// </summary>
	public class PopupFreeGiftViewController : PopupBaseController
	{
		public enum ActionType
		{
			WATCH_GIFT_VIDEO,
			SELFIE,
			FACEBOOK_LINK
		}

		private int _amount;
		private IncentivesDataModel.EnumIncentiveType _type;
		private bool _claimed;

		private PopupFreeGiftViewController() : base(UIPaths.KPopupFreeGiftView)
		{
			View.OkButton.ButtonClicked += (s, e) => Claim();
		}

		public static PopupFreeGiftViewController Create()
		{
			return new PopupFreeGiftViewController();
		}

		public void SetButtons(int amount, IncentivesDataModel.EnumIncentiveType type, ActionType action, string description)
		{
			_amount = amount;
			_type = type;
			LocalizationManager texts = LocalizationManager.Instance;
			SetMessage(texts.GetLocalizedEntry("$gift.title.text"), string.Format(texts.GetLocalizedEntry(description), amount));
			DebugLog.Info("[PopupFreeGiftViewController] Gift {0} x{1}, offered action {2}", type, amount, action);
		}

		public void HidePopupView()
		{
			HideView();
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

		public override bool OnBackPressed()
		{
			Claim();
			return true;
		}

		private void Claim()
		{
			if (_claimed)
			{
				return;
			}

			_claimed = true;
			HideView();
			PlayerManager.Instance.AddReward(_type, _amount, true);
		}
	}
}
