/*
 * Controls the treadmill HUD. It forwards the treadmill's indicator, range width, range position
 * and tutorial flag to the presenter, and lets the stop and tutorial buttons act on the current
 * GameStateTreadmill. Hiding destroys the view object instead of deactivating it.
 */
using UnityEngine;
using UI.Presenters;

namespace UI.Controllers {
	public class HUDTreadmillViewController : HUDBaseController {
		private HUDTreadmillViewPresenter _treadmillView;

		public HUDTreadmillViewController() {
			InstantiateHud (UIPaths.KHUDTreadmillView);

			_treadmillView = (HUDTreadmillViewPresenter)HudView;
			_treadmillView.InitButtons ();

			RegisterEvents ();
		}

		public static HUDTreadmillViewController Create() {
			return new HUDTreadmillViewController();
		}

		public override void Hide() {
			// Skips the hide once an earlier hide has completed and cleared HudView, so a later
			// Hide call does not dereference the destroyed view.
			if(HudView != null)
			{
				HudView.Hide(() => {
					// The destroy and the clearing of HudView both wait for the hide transition;
					// GUIManager unregistration is not done here.
					GameObject.Destroy(HudView.gameObject);
					HudView = null;
				});
			}
		}

		private void RegisterEvents()
		{
			_treadmillView.OnStopActivityButtonClickedEvent += OnStopActivityClicked;
			_treadmillView.OnTutorialActivityButtonClickedEvent += OnTutorialActivityClicked;
		}

		private void UnregisterEvents()
		{
			_treadmillView.OnStopActivityButtonClickedEvent -= OnStopActivityClicked;
			_treadmillView.OnTutorialActivityButtonClickedEvent -= OnTutorialActivityClicked;
		}

		public override void Uninitialize()
		{
			UnregisterEvents();
		}

		private void OnStopActivityClicked(object sender, System.EventArgs args)
		{
			// Acts only while the current game state is GameStateTreadmill, so the cast below
			// yields that state.
			if (GameStateManager.Instance.IsInState<GameStateTreadmill> () == true) {
				GameStateTreadmill state = GameStateManager.Instance.currentGameState as GameStateTreadmill;
				// The activity stops first, then the HUD hides, then the interstitial is requested
				// under "ActivityStopped".
				state.StopActivity (false);

				Hide ();
				// + Interstitial
				AdsManager.Instance.ShowInterstitial ("ActivityStopped");
			}
		}

		private void OnTutorialActivityClicked(object sender, System.EventArgs args)
		{
			if(GameStateManager.Instance.IsInState<GameStateTreadmill>() == true)
			{
				GameStateTreadmill state = GameStateManager.Instance.currentGameState as GameStateTreadmill;
				state.ForceTutorialState();
			}
		}

		/// <summary>
		/// SetIndicator and the range and tutorial setters below pass their values straight to the
		/// presenter unchanged.
		/// </summary>
		public void SetIndicator(float amount)
		{
			_treadmillView.SetIndicator (amount);
		}

		public void SetRangeWidth(float range)
		{
			_treadmillView.SetRangeWidth (range);
		}

		public void SetRangePosition(float amount)
		{
			_treadmillView.SetRangePosition (amount);
		}

		public void SetTutorial(bool active)
		{
			_treadmillView.SetTutorial (active);
		}

		/// <summary>
		/// The stop and tutorial buttons are shown together here and hidden together in
		/// HideStopButton.
		/// </summary>
		public void ActiveStopButton()
		{
			_treadmillView.ActiveStopButton ();
			_treadmillView.ActiveTutorialButton ();
		}

		public void HideStopButton()
		{
			_treadmillView.HideStopButton ();
			_treadmillView.HideTutorialButton ();
		}

		public override UnityEngine.GameObject GetButtonElement(UIButtonType type) {
			switch (type) {
			case UIButtonType.ActivityStopButton:
				return _treadmillView.StopActivityButton.gameObject;
			case UIButtonType.TreadmillMetersButton:
				// MeterBackground is returned as it is, whereas for the stop button its gameObject
				// is taken.
				return _treadmillView.MeterBackground;
			}
			return null;
		}
	}
}
