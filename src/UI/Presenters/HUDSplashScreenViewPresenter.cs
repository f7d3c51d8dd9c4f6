namespace UI.Presenters
{
	/// <summary>
	/// The loading screen: a loading text and a tip.
	/// </summary>
	public class HUDSplashScreenViewPresenter : BaseViewPresenter
	{
		public UILabel TipLabel;
	}
}
