namespace UI.Presenters
{
	/// <summary>
	/// The opened gift: its text, the claim button (OkButton) and the button that plays a video for it.
	/// </summary>
	public class PopupFreeGiftViewPresenter : PopupViewPresenter
	{
		public ButtonViewPresenter WatchVideoButton;
	}
}
