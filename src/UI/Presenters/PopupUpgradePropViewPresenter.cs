namespace UI.Presenters
{
	/// <summary>
	/// The popup offering the next level of an activity's equipment.
	/// </summary>
	public class PopupUpgradePropViewPresenter : PopupViewPresenter
	{
		public UILabel DescriptionLabel;
		public ButtonViewPresenter UnlockNowButton;
	}
}
