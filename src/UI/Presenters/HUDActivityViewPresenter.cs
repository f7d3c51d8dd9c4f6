using System;

namespace UI.Presenters
{
	/// <summary>
	/// What every activity HUD has: a stop button and a button that replays the tutorial, shown
	/// and hidden by the controller, their clicks forwarded as events.
	/// </summary>
	public class HUDActivityViewPresenter : BaseViewPresenter
	{
		public ButtonViewPresenter StopActivityButton;
		public ButtonViewPresenter TutorialButton;

		public event EventHandler OnStopActivityButtonClickedEvent;
		public event EventHandler OnTutorialActivityButtonClickedEvent;

		public void InitButtons()
		{
			StopActivityButton.ButtonClicked += (sender, e) => Raise(OnStopActivityButtonClickedEvent);
			TutorialButton.ButtonClicked += (sender, e) => Raise(OnTutorialActivityButtonClickedEvent);
			HideStopButton();
			HideTutorialButton();
		}

		public void ActiveStopButton()
		{
			StopActivityButton.gameObject.SetActive(true);
		}

		public void HideStopButton()
		{
			StopActivityButton.gameObject.SetActive(false);
		}

		public void ActiveTutorialButton()
		{
			TutorialButton.gameObject.SetActive(true);
		}

		public void HideTutorialButton()
		{
			TutorialButton.gameObject.SetActive(false);
		}

		private void Raise(EventHandler handler)
		{
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}
	}
}
