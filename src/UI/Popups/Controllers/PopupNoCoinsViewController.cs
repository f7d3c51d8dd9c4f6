using UI.Presenters;

namespace UI.Popups.Controllers
{
	/// <summary>
	/// Tells the player a purchase needs more coins than they have. Its retry button
	/// (SkipVideoButton) closes it; the buyer hooks the retry of the purchase to that button.
	/// </summary>
	public class PopupNoCoinsViewController : PopupBaseController
	{
		public PopupNoCoinsViewPresenter PopupNoCoinsView;

		private PopupNoCoinsViewController() : base(UIPaths.KPopupNoCoinsView)
		{
			PopupNoCoinsView = (PopupNoCoinsViewPresenter)View;
		}

		public static PopupNoCoinsViewController Create()
		{
			return new PopupNoCoinsViewController();
		}

		public void Init(float coins)
		{
			uint owned = InventoryManager.Instance.Coins;
			SetMessage(LocalizationManager.Instance.GetLocalizedEntry("$popup.nocoins.title.text"),
				string.Format(LocalizationManager.Instance.GetLocalizedEntry("$popup.nocoins.text"), coins, owned));
		}

		/// <summary>
		/// The retry handlers of an earlier purchase are dropped, so a retry only repeats the
		/// purchase that opened the popup this time.
		/// </summary>
		public override void ShowView()
		{
			PopupNoCoinsView.SkipVideoButton.RemoveClickHandlers();
			PopupNoCoinsView.SkipVideoButton.ButtonClicked += (s, e) => HideView();
			base.ShowView();
		}
	}
}
