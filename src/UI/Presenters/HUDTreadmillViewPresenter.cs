using UnityEngine;

namespace UI.Presenters
{
	/// <summary>
	/// The treadmill meter on a 0..100 scale: the running speed (indicator) and the band the speed
	/// must stay in (range position and width), plus the tutorial hint.
	/// </summary>
	public class HUDTreadmillViewPresenter : HUDActivityViewPresenter
	{
		public GameObject MeterBackground;
		public UILabel SpeedLabel;
		public UILabel RangeLabel;
		public UILabel TutorialLabel;

		private float _rangePosition;
		private float _rangeWidth = 100f;

		public void SetIndicator(float amount)
		{
			SpeedLabel.text = string.Format(LocalizationManager.Instance.GetLocalizedEntry("$hud.treadmill.speed.text"), Mathf.RoundToInt(amount));
		}

		public void SetRangeWidth(float range)
		{
			_rangeWidth = range;
			ShowRange();
		}

		public void SetRangePosition(float amount)
		{
			_rangePosition = amount;
			ShowRange();
		}

		public void SetTutorial(bool active)
		{
			TutorialLabel.gameObject.SetActive(active);
		}

		private void ShowRange()
		{
			RangeLabel.text = string.Format(LocalizationManager.Instance.GetLocalizedEntry("$hud.treadmill.range.text"),
				Mathf.RoundToInt(_rangePosition), Mathf.RoundToInt(_rangePosition + _rangeWidth));
		}
	}
}
