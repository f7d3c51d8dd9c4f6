namespace UI.Presenters
{
	/// <summary>
	/// The popup offering a locked activity for coins.
	/// </summary>
	public class PopupUnlockActivityViewPresenter : PopupViewPresenter
	{
		public ButtonViewPresenter BuyButton;
	}
}
