namespace UI.Presenters
{
	/// <summary>
	/// The settings: music, sound, units and language toggles; each button's caption shows the setting.
	/// </summary>
	public class PopupSettingsViewPresenter : PopupViewPresenter
	{
		public ButtonViewPresenter MusicButton;
		public ButtonViewPresenter SoundButton;
		public ButtonViewPresenter UnitsButton;
		public ButtonViewPresenter LanguageButton;
	}
}
