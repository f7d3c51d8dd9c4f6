/*
 * Drives the dumbbells HUD with the stop and tutorial buttons, using the yoga presenter as its
 * view. Show turns both buttons on each time. Clicks act only while the current game state is
 * GameStateDumbbells, and stopping hides the view and shows an interstitial. Hide destroys the
 * view and clears HudView after the hide animation, so GUIManager builds a new controller for the
 * next session.
 */
using UI.Presenters;
using UnityEngine;

namespace UI.Controllers
{
	/// <summary>
	/// HUD overlay for the dumbbells: the stop and tutorial buttons, shown with the HUD since the
	/// dumbbells state does not ask for them, and forwarded to GameStateDumbbells.
	/// </summary>
	public class HUDDumbbellsViewController : HUDBaseController
	{
		private HUDYogaViewPresenter _dumbbellsView;

		public HUDDumbbellsViewController()
		{
			InstantiateHud(UIPaths.KHUDDumbbellsView);
			// The cast throws unless the prefab at KHUDDumbbellsView carries a
			// HUDYogaViewPresenter.
			_dumbbellsView = (HUDYogaViewPresenter)HudView;
			_dumbbellsView.InitButtons();

			_dumbbellsView.OnStopActivityButtonClickedEvent += OnStopActivityClicked;
			_dumbbellsView.OnTutorialActivityButtonClickedEvent += OnTutorialActivityClicked;
		}

		public static HUDDumbbellsViewController Create()
		{
			return new HUDDumbbellsViewController();
		}

		public override void Show()
		{
			base.Show();
			_dumbbellsView.ActiveStopButton();
			_dumbbellsView.ActiveTutorialButton();
		}

		public override void Hide()
		{
			if (HudView != null)
			{
				HudView.Hide(() => {
					GameObject.Destroy(HudView.gameObject);
					HudView = null;
				});
			}
		}

		public override void Uninitialize()
		{
			_dumbbellsView.OnStopActivityButtonClickedEvent -= OnStopActivityClicked;
			// Unsubscribes from the same view the constructor subscribed to. The field still holds
			// that view after Hide has cleared HudView.
			_dumbbellsView.OnTutorialActivityButtonClickedEvent -= OnTutorialActivityClicked;
		}

		private void OnStopActivityClicked(object sender, System.EventArgs args)
		{
			if (GameStateManager.Instance.IsInState<GameStateDumbbells>())
			{
				GameStateDumbbells state = GameStateManager.Instance.currentGameState as GameStateDumbbells;
				state.StopActivity(false);

				Hide();
				AdsManager.Instance.ShowInterstitial("ActivityStopped");
			}
		}

		private void OnTutorialActivityClicked(object sender, System.EventArgs args)
		{
			if (GameStateManager.Instance.IsInState<GameStateDumbbells>())
			{
				GameStateDumbbells state = GameStateManager.Instance.currentGameState as GameStateDumbbells;
				state.ForceTutorialState();
			}
		}
	}
}
