using System;
using System.Collections;
using UnityEngine;

namespace UI.Presenters
{
	/// <summary>
	/// Coins, stamina, food, level and weight, and the pet's thinking bubble. Twerk shakes a bar
	/// (a warning) or pulses it (something was collected).
	/// </summary>
	public class HUDStatsBarsViewPresenter : BaseViewPresenter
	{
		private const float TwerkTime = 0.4f;

		public UILabel CoinsLabel;
		public UILabel StaminaLabel;
		public UILabel FoodLabel;
		public UILabel LevelLabel;
		public UILabel WeightLabel;
		public UILabel BubbleLabel;

		public void Twerk(UILabel bar, bool warning)
		{
			if (gameObject.activeInHierarchy)
			{
				StartCoroutine(TwerkRoutine(bar.transform, warning));
			}
		}

		private IEnumerator TwerkRoutine(Transform bar, bool warning)
		{
			Vector3 position = bar.localPosition;
			for (float time = 0f; time < TwerkTime; time += Time.deltaTime)
			{
				float wave = (float)Math.Sin(time / TwerkTime * Math.PI * (warning ? 6f : 1f));
				if (warning)
				{
					bar.localPosition = position + new Vector3(wave * 10f, 0f, 0f);
				}
				else
				{
					bar.localScale = Vector3.one * (1f + 0.3f * wave);
				}
				yield return null;
			}
			bar.localPosition = position;
			bar.localScale = Vector3.one;
		}
	}
}
