/*
 * Controls the yoga HUD. Its stop and tutorial buttons act on the current GameStateYoga, and
 * hiding destroys the view object instead of deactivating it.
 */
using UnityEngine;
using UI.Presenters;

namespace UI.Controllers
{
	public class HUDYogaViewController : HUDBaseController {
		private HUDYogaViewPresenter _yogaView;

		public HUDYogaViewController() {
			InstantiateHud (UIPaths.KHUDYogaView);

			_yogaView = (HUDYogaViewPresenter)HudView;
			_yogaView.InitButtons ();

			RegisterEvents ();
		}

		public static HUDYogaViewController Create() {
			return new HUDYogaViewController();
		}

		private void RegisterEvents()
		{
			_yogaView.OnStopActivityButtonClickedEvent += OnStopActivityClicked;
			_yogaView.OnTutorialActivityButtonClickedEvent += OnTutorialActivityClicked;
		}

		private void UnregisterEvents()
		{
			_yogaView.OnStopActivityButtonClickedEvent -= OnStopActivityClicked;
			_yogaView.OnTutorialActivityButtonClickedEvent -= OnTutorialActivityClicked;
		}

		public override void Hide() {
			// After the hide transition the view object is destroyed and HudView is set to null;
			// GUIManager unregistration is not done here.
			HudView.Hide(() => {
				GameObject.Destroy(HudView.gameObject);
				HudView = null;
			});
		}

		public override void Uninitialize()
		{
			UnregisterEvents();
		}

		private void OnStopActivityClicked(object sender, System.EventArgs args)
		{
			// Acts only while the current game state is GameStateYoga, so the cast below yields
			// that state.
			if (GameStateManager.Instance.IsInState<GameStateYoga> () == true) {
				GameStateYoga state = GameStateManager.Instance.currentGameState as GameStateYoga;
				// After stopping and hiding, the interstitial is requested under "YogaFinished",
				// not the "ActivityStopped" name used by the treadmill and jump rope HUDs.
				state.StopActivity (false);

				Hide ();
				// + Interstitial
				AdsManager.Instance.ShowInterstitial("YogaFinished");
			}
		}

		private void OnTutorialActivityClicked(object sender, System.EventArgs args)
		{
			if(GameStateManager.Instance.IsInState<GameStateYoga>() == true)
			{
				GameStateYoga state = GameStateManager.Instance.currentGameState as GameStateYoga;
				state.ForceTutorialState();
			}
		}

		/// <summary>
		/// The stop and tutorial buttons are shown together here and hidden together in
		/// HideStopButton.
		/// </summary>
		public void ActiveStopButton()
		{
			_yogaView.ActiveStopButton ();
			_yogaView.ActiveTutorialButton ();
		}

		public void HideStopButton()
		{
			_yogaView.HideStopButton ();
			_yogaView.HideTutorialButton ();
		}

		public override UnityEngine.GameObject GetButtonElement(UIButtonType type) {
			switch (type) {
			case UIButtonType.ActivityStopButton:
				return _yogaView.StopActivityButton.gameObject;
			}
			return null;
		}
	}
}
