using System;
using System.Collections.Generic;

namespace UI.Popups.Controllers
{
	/// <summary>
	/// Alerts and errors, one at a time in the order they were asked for. The OK button runs the
	/// alert's callback; the cancel button, present only when there is a cancel callback, runs
	/// that one. A modal alert ignores the back button.
	/// </summary>
	public class PopupAlertViewController : PopupBaseController
	{
		private class Alert
		{
			public bool Modal;
			public string Title;
			public string Message;
			public string OkText;
			public Action Ok;
			public Action Cancel;
		}

		private readonly Queue<Alert> _pending = new Queue<Alert>();
		private Alert _current;

		private PopupAlertViewController() : base(UIPaths.KPopupAlertView)
		{
			View.OkButton.ButtonClicked += (s, e) => Close(true);
		}

		public static PopupAlertViewController Create()
		{
			return new PopupAlertViewController();
		}

		public void Enqueue(bool modal, string title, string message, string okText, Action ok, Action cancel)
		{
			_pending.Enqueue(new Alert { Modal = modal, Title = title, Message = message, OkText = okText, Ok = ok, Cancel = cancel });
			if (_current == null)
			{
				ShowNext();
			}
		}

		public override bool OnBackPressed()
		{
			if (_current != null && !_current.Modal)
			{
				Close(_current.Cancel == null);
			}
			return true;
		}

		protected override void OnCancel()
		{
			Close(false);
		}

		private void ShowNext()
		{
			_current = _pending.Dequeue();
			SetMessage(_current.Title, _current.Message);
			View.OkButton.Label.text = _current.OkText ?? LocalizationManager.Instance.GetLocalizedEntry("$popup.ok.text");
			View.CancelButton.gameObject.SetActive(_current.Cancel != null);
			ShowView();
		}

		private void Close(bool ok)
		{
			Alert alert = _current;
			if (alert == null)
			{
				return;
			}

			_current = null;
			HideView();
			Action callback = ok ? alert.Ok : alert.Cancel;
			if (callback != null)
			{
				callback();
			}
			if (_current == null && _pending.Count > 0)
			{
				ShowNext();
			}
		}
	}
}
