/*
 * SetReward stores the coins and the level-up flag and writes the message. Collect is reached from
 * both OK and the back button; it pays both out and then resets them. A second Collect with no new
 * SetReward therefore pays nothing.
 */
using UnityEngine;

namespace UI.Popups.Controllers
{
	/// <summary>
	/// The result of a gym activity: rating and coins earned, and a level-up when one happened.
	/// Collecting rewards the coins and asks the server for the new level's reward.
	/// </summary>
	public class PopupRewardActivityViewController : PopupBaseController
	{
		private int _coins;
		private bool _levelUp;

		private PopupRewardActivityViewController() : base(UIPaths.KPopupRewardActivityView)
		{
			View.OkButton.ButtonClicked += (s, e) => Collect();
		}

		public static PopupRewardActivityViewController Create()
		{
			return new PopupRewardActivityViewController();
		}

		public void SetReward(bool noStamina, bool levelUp, float efficiency, int coins)
		{
			_coins = coins;
			_levelUp = levelUp;

			LocalizationManager texts = LocalizationManager.Instance;
			// Efficiency is a fraction shown as a rounded percent, so 0.756 shows as 76.
			string message = string.Format(texts.GetLocalizedEntry("$reward.activity.text"), Mathf.RoundToInt(efficiency * 100f), coins);
			if (levelUp)
			{
				// The level shown is PlayerManager's current one. It is the new level only if the
				// level-up was applied before this call.
				uint level = PlayerManager.Instance.Level;
				message += "\n" + string.Format(texts.GetLocalizedEntry("$reward.levelup.text"), level, PlayerManager.Instance.GetCoinsReward(level));
			}
			if (noStamina)
			{
				message += "\n" + texts.GetLocalizedEntry("$reward.nostamina.text");
			}
			SetMessage(texts.GetLocalizedEntry("$reward.title.text"), message);
		}

		public override bool OnBackPressed()
		{
			Collect();
			return true;
		}

		private void Collect()
		{
			HideView();
			// No coin reward is added when the activity earned zero.
			if (_coins > 0)
			{
				PlayerManager.Instance.AddReward(IncentivesDataModel.EnumIncentiveType.COINS, _coins, false);
			}
			if (_levelUp)
			{
				PlayFabManager.Instance.LevelUp(PlayerManager.Instance.Level);
			}
			// Cleared so that a repeated Collect cannot pay or level up twice.
			_coins = 0;
			_levelUp = false;
		}
	}
}
