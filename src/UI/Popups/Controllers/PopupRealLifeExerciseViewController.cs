/*
 * Writes its text each time it opens, from HealthDataManager's steps and workout minutes and from
 * the points that PointsEarned computes against the daily limits in SettingsGlobalsManager. The OK
 * button hides the popup and applies the bonus.
 */
namespace UI.Popups.Controllers
{
	/// <summary>
	/// Rewards yesterday's real-life exercise read from the health data: one fat point off for
	/// each daily limit reached (steps, workout minutes).
	/// </summary>
	public class PopupRealLifeExerciseViewController : PopupBaseController
	{
		private PopupRealLifeExerciseViewController() : base(UIPaths.KPopupRealLifeExerciseView)
		{
			View.OkButton.ButtonClicked += (s, e) => ClaimBonus();
		}

		public static PopupRealLifeExerciseViewController Create()
		{
			return new PopupRealLifeExerciseViewController();
		}

		public override void ShowView()
		{
			HealthDataManager health = HealthDataManager.Instance;
			SetMessage(LocalizationManager.Instance.GetLocalizedEntry("$health.bonus.title.text"),
				string.Format(LocalizationManager.Instance.GetLocalizedEntry("$health.bonus.text"), health.NumberOfSteps, health.WorkoutMinutes, PointsEarned()));
			base.ShowView();
		}

		private int PointsEarned()
		{
			SettingsGlobalsDataModel limits = SettingsGlobalsManager.Instance.GetHealthDataDailyLimits();
			int points = 0;
			// Each limit reached or passed gives one point, so the result is 0, 1 or 2. For
			// example, 12000 steps against a 10000 limit and 20 minutes against 30 gives 1.
			if (HealthDataManager.Instance.NumberOfSteps >= limits.GetProperty<int>("Steps"))
			{
				points++;
			}
			if (HealthDataManager.Instance.WorkoutMinutes >= limits.GetProperty<int>("WorkoutMinutes"))
			{
				points++;
			}
			return points;
		}

		private void ClaimBonus()
		{
			HideView();
			// The points are computed again at claim time, and the amount passed is points times
			// FatKiloPerPoint; for instance, 2 points pass twice that constant.
			HealthDataManager.Instance.ApplyHealthBonuses(PointsEarned() * FitnessManager.FatKiloPerPoint);
		}
	}
}
