/*
 * Drives the boxing HUD. It builds the counter view, sends its stop and tutorial clicks to the
 * current GameStateBoxing and passes punch counts to the counter. Clicks act only while the game
 * state manager is in GameStateBoxing, and stopping also hides the view and shows an interstitial.
 * Hide destroys the view and clears HudView once the hide animation ends. GUIManager checks
 * HudView to decide whether to build a fresh controller for the next session.
 */
using UI.Presenters;
using UnityEngine;

namespace UI.Controllers
{
	/// <summary>
	/// HUD overlay for boxing: the punch counter and the stop and tutorial buttons, forwarded to
	/// GameStateBoxing. Its view is the counter HUD the jump rope uses.
	/// </summary>
	public class HUDBoxingViewController : HUDBaseController
	{
		private HUDJumpRopeViewPresenter _boxingView;

		public HUDBoxingViewController()
		{
			InstantiateHud(UIPaths.KHUDBoxingView);
			// The cast throws unless the prefab at KHUDBoxingView carries a
			// HUDJumpRopeViewPresenter.
			_boxingView = (HUDJumpRopeViewPresenter)HudView;
			_boxingView.InitButtons();

			_boxingView.OnStopActivityButtonClickedEvent += OnStopActivityClicked;
			_boxingView.OnTutorialActivityButtonClickedEvent += OnTutorialActivityClicked;
		}

		public static HUDBoxingViewController Create()
		{
			return new HUDBoxingViewController();
		}

		public override void Hide()
		{
			if (HudView != null)
			{
				// HudView is read inside the callback, so it must still be set when the hide ends.
				// Clearing it marks this controller as spent.
				HudView.Hide(() => {
					GameObject.Destroy(HudView.gameObject);
					HudView = null;
				});
			}
		}

		public override void Uninitialize()
		{
			_boxingView.OnStopActivityButtonClickedEvent -= OnStopActivityClicked;
			_boxingView.OnTutorialActivityButtonClickedEvent -= OnTutorialActivityClicked;
		}

		private void OnStopActivityClicked(object sender, System.EventArgs args)
		{
			if (GameStateManager.Instance.IsInState<GameStateBoxing>())
			{
				GameStateBoxing state = GameStateManager.Instance.currentGameState as GameStateBoxing;
				state.StopActivity(false);

				Hide();
				AdsManager.Instance.ShowInterstitial("ActivityStopped");
			}
		}

		private void OnTutorialActivityClicked(object sender, System.EventArgs args)
		{
			if (GameStateManager.Instance.IsInState<GameStateBoxing>())
			{
				GameStateBoxing state = GameStateManager.Instance.currentGameState as GameStateBoxing;
				state.ForceTutorialState();
			}
		}

		public void SetPunchesNumber(int punches)
		{
			// The punch count goes through the jump counter's setter.
			_boxingView.SetJumpsNumber(punches);
		}

		public void ActiveStopButton()
		{
			_boxingView.ActiveStopButton();
			_boxingView.ActiveTutorialButton();
		}

		public void HideStopButton()
		{
			_boxingView.HideStopButton();
			_boxingView.HideTutorialButton();
		}

		public override GameObject GetButtonElement(UIButtonType type)
		{
			// Only the stop button is offered to tutorial steps. Every other type gives null, so
			// GUIManager keeps searching the other shown HUDs.
			return type == UIButtonType.ActivityStopButton ? _boxingView.StopActivityButton.gameObject : null;
		}
	}
}
