using UI.Presenters;

namespace UI.Popups.Controllers
{
	/// <summary>
	/// Offers the next level of an activity's equipment at its discounted price. The upgrade
	/// button (UnlockNowButton) closes the popup; the buyer hooks the purchase to it.
	/// </summary>
	public class PopupUpgradePropViewController : PopupBaseController
	{
		public PopupUpgradePropViewPresenter PopupUpgradePropView;

		private readonly bool _showDescription;
		private readonly bool _showCurrentLevel;

		private PopupUpgradePropViewController(bool showDescription, bool showCurrentLevel) : base(UIPaths.KPopupUpgradePropView)
		{
			PopupUpgradePropView = (PopupUpgradePropViewPresenter)View;
			_showDescription = showDescription;
			_showCurrentLevel = showCurrentLevel;
		}

		public static PopupUpgradePropViewController Create(bool showDescription, bool showCurrentLevel)
		{
			return new PopupUpgradePropViewController(showDescription, showCurrentLevel);
		}

		public void SetActivity(ActivityDataModel activity, PropDataModel prop)
		{
			LocalizationManager texts = LocalizationManager.Instance;
			uint price = ActivityManager.Instance.GetCoinsActivityCPL(activity.ItemId, prop);
			string message = string.Format(texts.GetLocalizedEntry("$popup.upgrade.text"), activity.LocalizedDisplayName, prop.Level, price);
			if (_showCurrentLevel)
			{
				message = string.Format(texts.GetLocalizedEntry("$popup.upgrade.current.text"), ActivityManager.Instance.GetActivityLevel(activity.ItemId)) + "\n" + message;
			}
			SetMessage(activity.LocalizedDisplayName, message);

			PopupUpgradePropView.DescriptionLabel.gameObject.SetActive(_showDescription);
			PopupUpgradePropView.DescriptionLabel.text = prop.Description;
		}

		/// <summary>
		/// The upgrade handlers of an earlier offer are dropped, so one click buys only the level
		/// shown.
		/// </summary>
		public override void ShowView()
		{
			PopupUpgradePropView.UnlockNowButton.RemoveClickHandlers();
			PopupUpgradePropView.UnlockNowButton.ButtonClicked += (s, e) => HideView();
			base.ShowView();
		}
	}
}
