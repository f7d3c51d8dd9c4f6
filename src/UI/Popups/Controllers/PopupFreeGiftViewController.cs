using UI.Presenters;
using UnityEngine;
using Utils;

namespace UI.Popups.Controllers
{
	/// <summary>
	/// The opened gift: what it holds and the button of the action offered for it. A video is
	/// watched for the gift (the reward comes when it ends); otherwise it is claimed at once. Every
	/// gift builds its own popup, which is destroyed once closed.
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
		private ActionType _action;
		private bool _claimed;

		private PopupFreeGiftViewController() : base(UIPaths.KPopupFreeGiftView)
		{
			View.OkButton.ButtonClicked += (s, e) => Claim();
			((PopupFreeGiftViewPresenter)View).WatchVideoButton.ButtonClicked += (s, e) => Claim();
		}

		public static PopupFreeGiftViewController Create()
		{
			return new PopupFreeGiftViewController();
		}

		public void SetButtons(int amount, IncentivesDataModel.EnumIncentiveType type, ActionType action, string description)
		{
			_amount = amount;
			_type = type;
			_action = action;
			View.OkButton.gameObject.SetActive(action != ActionType.WATCH_GIFT_VIDEO);
			((PopupFreeGiftViewPresenter)View).WatchVideoButton.gameObject.SetActive(action == ActionType.WATCH_GIFT_VIDEO);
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
			if (_action == ActionType.WATCH_GIFT_VIDEO)
			{
				AdsManager.Instance.ShowRewardedVideo(_type, _amount, true, false, true);
			}
			else
			{
				PlayerManager.Instance.AddReward(_type, _amount, true);
			}
		}
	}
}
