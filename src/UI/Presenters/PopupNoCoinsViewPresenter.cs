namespace UI.Presenters
{
	/// <summary>
	/// The not-enough-coins popup. SkipVideoButton tries the purchase again.
	/// </summary>
	public class PopupNoCoinsViewPresenter : PopupViewPresenter
	{
		public ButtonViewPresenter SkipVideoButton;
	}
}
