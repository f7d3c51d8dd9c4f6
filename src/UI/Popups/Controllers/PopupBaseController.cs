using UI.Controllers;
using UI.Presenters;

namespace UI.Popups.Controllers
{
	/// <summary>
	/// A popup built once from its prefab and shown again and again. It is registered with
	/// GUIManager while shown, which is how GUIManager knows the screen is covered. The cancel
	/// button and the back button close it.
	/// </summary>
	public class PopupBaseController : HUDBaseController
	{
		public PopupBaseController(string path)
		{
			InstantiateHud(path);
			HudView.gameObject.SetActive(false);
			if (View.CancelButton != null)
			{
				View.CancelButton.ButtonClicked += (sender, e) => OnCancel();
			}
		}

		protected PopupViewPresenter View
		{
			get { return (PopupViewPresenter)HudView; }
		}

		public bool IsShown
		{
			get { return HudView != null && HudView.gameObject.activeSelf && HudView.IsShown; }
		}

		public void SetMessage(string title, string message)
		{
			View.SetTexts(title, message);
		}

		public virtual void ShowView()
		{
			Show();
		}

		public virtual void HideView()
		{
			if (IsShown)
			{
				Hide();
			}
		}

		/// <summary>
		/// True when the popup took the back button; otherwise the game goes to the background.
		/// </summary>
		public virtual bool OnBackPressed()
		{
			OnCancel();
			return true;
		}

		protected virtual void OnCancel()
		{
			HideView();
		}
	}
}
