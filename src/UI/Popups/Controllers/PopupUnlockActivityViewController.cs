using UI.Presenters;

namespace UI.Popups.Controllers
{
	/// <summary>
	/// Offers a locked activity for its price. The buy button closes the popup; the buyer hooks
	/// the purchase to it.
	/// </summary>
	public class PopupUnlockActivityViewController : PopupBaseController
	{
		public PopupUnlockActivityViewPresenter PopupUnlockActivityView;

		private PopupUnlockActivityViewController() : base(UIPaths.KPopupUnlockActivityView)
		{
			PopupUnlockActivityView = (PopupUnlockActivityViewPresenter)View;
		}

		public static PopupUnlockActivityViewController Create()
		{
			return new PopupUnlockActivityViewController();
		}

		public void SetProp(ActivityDataModel activity)
		{
			SetMessage(activity.LocalizedDisplayName,
				string.Format(LocalizationManager.Instance.GetLocalizedEntry("$popup.unlock.text"), activity.LocalizedDisplayName, activity.Coins));
		}

		/// <summary>
		/// The buy handlers of an activity offered earlier are dropped, so one click buys only the
		/// activity shown.
		/// </summary>
		public override void ShowView()
		{
			PopupUnlockActivityView.BuyButton.RemoveClickHandlers();
			PopupUnlockActivityView.BuyButton.ButtonClicked += (s, e) => HideView();
			base.ShowView();
		}
	}
}
