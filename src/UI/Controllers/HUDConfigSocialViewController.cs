/*
 * Builds the config HUD hidden, creates the settings and challenges popups up front and opens each
 * one from its button. SetButtons and ActivateSettingsButton only toggle the buttons.
 * HideSocialChallengesView closes the challenges popup and then runs its callback.
 */
using System;
using UI.Popups.Controllers;
using UI.Presenters;

namespace UI.Controllers
{
	/// <summary>
	/// Opens the settings and the challenges (the social view). Either button can be left out, as
	/// when the pet sleeps or during an activity.
	/// </summary>
	public class HUDConfigSocialViewController : HUDBaseController
	{
		private HUDConfigSocialViewPresenter _configView;
		private PopupSettingsViewController _settings;
		private PopupChallengesViewController _challenges;

		public HUDConfigSocialViewController()
		{
			InstantiateHud(UIPaths.KHUDConfigSocialView);
			_configView = (HUDConfigSocialViewPresenter)HudView;
			// Starts inactive; GUIManager.ActiveHUDConfigSocial sets the buttons before showing
			// it.
			HudView.gameObject.SetActive(false);

			_settings = PopupSettingsViewController.Create();
			_challenges = PopupChallengesViewController.Create();
			_configView.SettingsButton.ButtonClicked += (s, e) => _settings.ShowView();
			_configView.ChallengesButton.ButtonClicked += (s, e) => _challenges.ShowView();
		}

		public static HUDConfigSocialViewController Create()
		{
			return new HUDConfigSocialViewController();
		}

		public void SetButtons(bool social, bool settings)
		{
			_configView.ChallengesButton.gameObject.SetActive(social);
			_configView.SettingsButton.gameObject.SetActive(settings);
		}

		public void ActivateSettingsButton(bool active)
		{
			_configView.SettingsButton.gameObject.SetActive(active);
		}

		public void HideSocialChallengesView(Action onHidden)
		{
			_challenges.HideView();
			if (onHidden != null)
			{
				// The callback runs as soon as the HideView call returns.
				onHidden();
			}
		}
	}
}
