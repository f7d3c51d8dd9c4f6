/*
 * Each button flips one setting and then calls Refresh. Refresh rewrites all four labels from the
 * current values, so the labels show the state after the change. ShowView refreshes before
 * showing, so the labels are current each time the popup opens.
 */
using System.Collections.Generic;
using UI.Presenters;

namespace UI.Popups.Controllers
{
	/// <summary>
	/// Toggles music, sound and metric units through PlayerManager, which saves them, and steps
	/// through the languages that have a text table (GameEngine saves the choice).
	/// </summary>
	public class PopupSettingsViewController : PopupBaseController
	{
		private PopupSettingsViewPresenter _settingsView;

		private PopupSettingsViewController() : base(UIPaths.KPopupSettingsView)
		{
			_settingsView = (PopupSettingsViewPresenter)View;
			_settingsView.MusicButton.ButtonClicked += (s, e) => {
				// The new value is the negation of the current one read from PlayerManager, so
				// each click flips music on or off.
				PlayerManager.Instance.ActiveMusic(!PlayerManager.Instance.MusicEnabled);
				Refresh();
			};
			_settingsView.SoundButton.ButtonClicked += (s, e) => {
				PlayerManager.Instance.ActiveAudio(!PlayerManager.Instance.AudioEnabled);
				Refresh();
			};
			_settingsView.UnitsButton.ButtonClicked += (s, e) => {
				PlayerManager.Instance.SaveMetricSystem(!PlayerManager.Instance.IsMetricSystem);
				Refresh();
			};
			_settingsView.LanguageButton.ButtonClicked += (s, e) => {
				List<string> languages = LocalizationManager.Instance.Languages;
				// Moves to the next language and wraps at the end. With 3 languages and the
				// current one at index 2, (2 + 1) % 3 picks index 0. A current value not in the
				// list gives IndexOf -1, so the first language is chosen.
				GameEngine.Instance.Localization = languages[(languages.IndexOf(GameEngine.Instance.Localization) + 1) % languages.Count];
				Refresh();
			};
		}

		public static PopupSettingsViewController Create()
		{
			return new PopupSettingsViewController();
		}

		public override void ShowView()
		{
			Refresh();
			base.ShowView();
		}

		private void Refresh()
		{
			LocalizationManager texts = LocalizationManager.Instance;
			_settingsView.MusicButton.Label.text = texts.GetLocalizedEntry(PlayerManager.Instance.MusicEnabled ? "$settings.music.on.text" : "$settings.music.off.text");
			_settingsView.SoundButton.Label.text = texts.GetLocalizedEntry(PlayerManager.Instance.AudioEnabled ? "$settings.sound.on.text" : "$settings.sound.off.text");
			_settingsView.UnitsButton.Label.text = texts.GetLocalizedEntry(PlayerManager.Instance.IsMetricSystem ? "$settings.units.metric.text" : "$settings.units.imperial.text");
			// The language name comes from the text table now in use, so after a switch it reads
			// in the newly chosen language.
			_settingsView.LanguageButton.Label.text = string.Format(texts.GetLocalizedEntry("$settings.language.text"), texts.GetLocalizedEntry("$language.name"));
		}
	}
}
