namespace UI.Presenters
{
	/// <summary>
	/// One row per active challenge: its text, a claim button and a dismiss button.
	/// </summary>
	public class PopupChallengesViewPresenter : PopupViewPresenter
	{
		public UILabel[] ChallengeLabels;
		public ButtonViewPresenter[] ClaimButtons;
		public ButtonViewPresenter[] DismissButtons;
	}
}
