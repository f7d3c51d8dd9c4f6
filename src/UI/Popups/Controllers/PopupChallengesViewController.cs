/*
 * Shows one row per label slot, filled from ChallengeManager's running challenges. Refresh
 * rewrites every row's text and button visibility before the popup opens and again after each
 * claim or dismissal. Claim and Dismiss act on the slot index bound when the popup is built, so
 * row i of the view always stands for entry i of InProgress. Closing raises PopupChallengesClosed,
 * but only if the popup was actually shown.
 */
using UI.Presenters;

namespace UI.Popups.Controllers
{
	/// <summary>
	/// The three running challenges with their progress. A completed one can be claimed (its coins
	/// are rewarded and a new challenge takes its place); an open one can be replaced once a day.
	/// </summary>
	public class PopupChallengesViewController : PopupBaseController
	{
		private PopupChallengesViewPresenter _challengesView;

		private PopupChallengesViewController() : base(UIPaths.KPopupChallengesView)
		{
			_challengesView = (PopupChallengesViewPresenter)View;
			// The label count sets the number of rows. ClaimButtons and DismissButtons are indexed
			// with the same value, so they must be at least as long.
			for (int i = 0; i < _challengesView.ChallengeLabels.Length; i++)
			{
				// Each handler needs its own copy of the slot. The for variable is shared by all
				// iterations, so capturing i would give every button the final value, which equals
				// the label count.
				int index = i;
				_challengesView.ClaimButtons[i].ButtonClicked += (s, e) => Claim(index);
				_challengesView.DismissButtons[i].ButtonClicked += (s, e) => Dismiss(index);
			}
		}

		public static PopupChallengesViewController Create()
		{
			return new PopupChallengesViewController();
		}

		public override void ShowView()
		{
			Refresh();
			base.ShowView();
		}

		public override void HideView()
		{
			// Without this guard, hiding an already hidden popup would raise the closed event a
			// second time.
			if (IsShown)
			{
				base.HideView();
				GameEngine.Instance.EventManager.Raise(new GameEvents.PopupChallengesClosed());
			}
		}

		private void Claim(int index)
		{
			// A slot whose entry is not a Challenge.InProgress casts to null, and the click only
			// refreshes the view.
			Challenge.InProgress challenge = ChallengeManager.Instance.InProgress[index] as Challenge.InProgress;
			if (challenge != null && challenge.Completed)
			{
				// The slot is replaced first. The reward still comes from the local reference
				// taken before the replacement, so the coins are those of the claimed challenge.
				ChallengeManager.Instance.NewChallengeByClaim(index);
				PlayerManager.Instance.AddReward(IncentivesDataModel.EnumIncentiveType.COINS, challenge.Reward, true);
			}
			Refresh();
		}

		private void Dismiss(int index)
		{
			// A non-null result means a challenge was actually replaced; only then are the other
			// dismiss buttons hidden.
			bool dismissed = ChallengeManager.Instance.DismissChallenge(index) != null;
			Refresh();
			// The backend records the day's dismissal a moment later; no other challenge is replaced meanwhile.
			for (int i = 0; dismissed && i < _challengesView.DismissButtons.Length; i++)
			{
				_challengesView.DismissButtons[i].gameObject.SetActive(false);
			}
		}

		private void Refresh()
		{
			LocalizationManager texts = LocalizationManager.Instance;
			BaseInProgress[] challenges = ChallengeManager.Instance.InProgress;
			bool canDismiss = ChallengeManager.Instance.CanDismissChallenge;
			for (int i = 0; i < _challengesView.ChallengeLabels.Length; i++)
			{
				// Slots beyond the array show as empty, with the label and both buttons hidden.
				Challenge.InProgress challenge = i < challenges.Length ? challenges[i] as Challenge.InProgress : null;
				_challengesView.ChallengeLabels[i].gameObject.SetActive(challenge != null);
				_challengesView.ClaimButtons[i].gameObject.SetActive(challenge != null && challenge.Completed);
				_challengesView.DismissButtons[i].gameObject.SetActive(challenge != null && !challenge.Completed && canDismiss);
				if (challenge != null)
				{
					// The format receives the description, current value, target and reward in
					// that order. The "0.#" format keeps at most one decimal, so 1500 shows as
					// "1500" and 3.14 as "3.1".
					_challengesView.ChallengeLabels[i].text = string.Format(texts.GetLocalizedEntry(challenge.Completed ? "$challenges.completed.text" : "$challenges.progress.text"),
						challenge.Description, challenge.CurrentValue.ToString("0.#"), challenge.TargetValue.ToString("0.#"), challenge.Reward);
				}
			}
		}
	}
}
