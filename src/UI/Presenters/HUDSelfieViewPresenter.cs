namespace UI.Presenters
{
	/// <summary>
	/// The selfie button: shares a picture of the pet.
	/// </summary>
	public class HUDSelfieViewPresenter : BaseViewPresenter
	{
		public ButtonViewPresenter ShareButton;
	}
}
