namespace UI.Presenters
{
	/// <summary>
	/// The settings button and the social (challenges) button.
	/// </summary>
	public class HUDConfigSocialViewPresenter : BaseViewPresenter
	{
		public ButtonViewPresenter SettingsButton;
		public ButtonViewPresenter ChallengesButton;
	}
}
