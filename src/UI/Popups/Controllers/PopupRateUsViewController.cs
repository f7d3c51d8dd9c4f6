namespace UI.Popups.Controllers
{
	/// <summary>
	/// Asks the player to rate the game. The answer goes out as a RateUsEvent.
	/// </summary>
	public class PopupRateUsViewController : PopupBaseController
	{
		private PopupRateUsViewController() : base(UIPaths.KPopupRateUsView)
		{
			View.OkButton.ButtonClicked += (s, e) => Answer(true);
		}

		public static PopupRateUsViewController Create()
		{
			return new PopupRateUsViewController();
		}

		protected override void OnCancel()
		{
			Answer(false);
		}

		private void Answer(bool rated)
		{
			HideView();
			GameEngine.Instance.EventManager.Raise(new GameEvents.RateUsEvent { Rated = rated });
		}
	}
}
