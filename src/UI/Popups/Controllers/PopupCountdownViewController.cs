using System;
using System.Collections;
using UnityEngine;

namespace UI.Popups.Controllers
{
	/// <summary>
	/// Counts 3, 2, 1, GO before an activity starts, then raises OnCountdownFinishedEvent. A new
	/// countdown replaces a running one.
	/// </summary>
	public class PopupCountdownViewController : PopupBaseController
	{
		private const int From = 3;

		private int _run;

		public event EventHandler OnCountdownFinishedEvent;

		private PopupCountdownViewController() : base(UIPaths.KPopupCountdownView)
		{
		}

		public static PopupCountdownViewController Create()
		{
			return new PopupCountdownViewController();
		}

		public void StartCountdown()
		{
			ShowView();
			_run++;
			HudView.StartCoroutine(Count(_run));
		}

		/// <summary>
		/// The countdown cannot be cancelled: the back button is taken and ignored.
		/// </summary>
		public override bool OnBackPressed()
		{
			return true;
		}

		private IEnumerator Count(int run)
		{
			for (int number = From; number > 0; number--)
			{
				SetMessage(null, number.ToString());
				yield return new WaitForSeconds(1f);
				if (run != _run)
				{
					yield break;
				}
			}

			SetMessage(null, LocalizationManager.Instance.GetLocalizedEntry("$countdown.go.text"));
			yield return new WaitForSeconds(0.5f);
			if (run != _run)
			{
				yield break;
			}

			HideView();
			if (OnCountdownFinishedEvent != null)
			{
				OnCountdownFinishedEvent(this, EventArgs.Empty);
			}
		}
	}
}
