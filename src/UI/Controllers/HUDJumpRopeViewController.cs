/*
 * Controls the jump rope HUD. Its stop and tutorial buttons act on the current GameStateJumpRope,
 * and SetJumpsNumber forwards a jump count to the presenter. Hiding destroys the view object
 * instead of deactivating it.
 */
using UI.Presenters;
using UnityEngine;

namespace UI.Controllers
{
	public class HUDJumpRopeViewController : HUDBaseController {

		private HUDJumpRopeViewPresenter _jumpRopeView;

		public HUDJumpRopeViewController()
		{
			InstantiateHud(UIPaths.KHUDJumpRopeView);
			_jumpRopeView = (HUDJumpRopeViewPresenter)HudView;
			_jumpRopeView.InitButtons();

			RegisterEvents();
		}

		public static HUDJumpRopeViewController Create()
		{
			return new HUDJumpRopeViewController();
		}

		private void RegisterEvents()
		{
			_jumpRopeView.OnStopActivityButtonClickedEvent += OnStopActivityClicked;
			_jumpRopeView.OnTutorialActivityButtonClickedEvent += OnTutorialActivityClicked;
		}

		private void UnregisterEvents()
		{
			_jumpRopeView.OnStopActivityButtonClickedEvent -= OnStopActivityClicked;
			_jumpRopeView.OnTutorialActivityButtonClickedEvent -= OnTutorialActivityClicked;
		}

		public override void Hide()
		{
			// Replaces the base Hide: after the transition the view object is destroyed and
			// HudView is set to null. No GUIManager unregistration is done here.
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
			// Does nothing unless the current game state is GameStateJumpRope, which is what makes
			// the cast on the next line yield that state.
			if(GameStateManager.Instance.IsInState<GameStateJumpRope>() == true)
			{
				GameStateJumpRope state = GameStateManager.Instance.currentGameState as GameStateJumpRope;
				// The activity is stopped first, then the HUD hides, then the interstitial is
				// requested under "ActivityStopped".
				state.StopActivity(false);

				Hide();

				// + Interstitial
				AdsManager.Instance.ShowInterstitial("ActivityStopped");
			}
		}

		private void OnTutorialActivityClicked(object sender, System.EventArgs args)
		{
			if(GameStateManager.Instance.IsInState<GameStateJumpRope>() == true)
			{
				GameStateJumpRope state = GameStateManager.Instance.currentGameState as GameStateJumpRope;
				state.ForceTutorialState();
			}
		}

		/// <summary>
		/// The stop and tutorial buttons are shown together here, and HideStopButton hides them
		/// together.
		/// </summary>
		public void ActiveStopButton()
		{
			_jumpRopeView.ActiveStopButton ();
			_jumpRopeView.ActiveTutorialButton ();
		}

		public void HideStopButton()
		{
			_jumpRopeView.HideStopButton ();
			_jumpRopeView.HideTutorialButton ();
		}

		public void SetJumpsNumber(int jumps)
		{
			_jumpRopeView.SetJumpsNumber ( jumps );
		}

		public override UnityEngine.GameObject GetButtonElement(UIButtonType type) {
			switch (type) {
			case UIButtonType.ActivityStopButton:
				return _jumpRopeView.StopActivityButton.gameObject;
			}
			return null;
		}
	}
}
