/*
 * Builds the stat bars hidden and redraws every label from the managers. A redraw happens on each
 * resource, weight or metric-system event, on Show, and before each bar effect. Refresh does
 * nothing while the view is missing or inactive, so events that arrive while hidden are skipped
 * and Show catches up. ActivateBubbles sets which bubbles may appear. A bubble shows when an
 * allowed stat is at or under its threshold.
 */
using UI.Presenters;
using UnityEngine;

namespace UI.Controllers
{
	/// <summary>
	/// The stat bars at the top of the screen. They follow the resource and weight events while
	/// shown. The thinking bubble says when the pet is hungry or tired, by the thresholds of the
	/// ThinkingBubbleInfo settings (percent).
	/// </summary>
	public class HUDStatsBarsViewController : HUDBaseController
	{
		private HUDStatsBarsViewPresenter _statsView;
		/// <summary>
		/// Both bubbles are allowed until ActivateBubbles says otherwise.
		/// </summary>
		private bool _hungerBubble = true;
		private bool _tiredBubble = true;

		public HUDStatsBarsViewController()
		{
			InstantiateHud(UIPaths.KHUDStatsBarsView);
			_statsView = (HUDStatsBarsViewPresenter)HudView;
			HudView.gameObject.SetActive(false);

			// Each event triggers a full Refresh rather than updating a single bar.
			GameEngine.Instance.EventManager.AddListener<GameEvents.ResourcesEvent>(e => Refresh());
			GameEngine.Instance.EventManager.AddListener<GameEvents.WeightUpdateEvent>(e => Refresh());
			GameEngine.Instance.EventManager.AddListener<GameEvents.MetricSystemChanged>(e => Refresh());
		}

		public static HUDStatsBarsViewController Create()
		{
			return new HUDStatsBarsViewController();
		}

		public override void Show()
		{
			base.Show();
			Refresh();
		}

		public void ActivateCoins(bool active)
		{
			_statsView.CoinsLabel.gameObject.SetActive(active);
		}

		public void ActivateBubbles(bool hunger, bool tired)
		{
			_hungerBubble = hunger;
			_tiredBubble = tired;
			Refresh();
		}

		public void TwerkEffect(Resource.ResourceType type, float amount = 1f)
		{
			Refresh();
			// The flag is true only for a negative amount: -5 gives true, while the default of 1
			// gives false.
			_statsView.Twerk(GetBar(type), amount < 0f);
		}

		public void CollectEffect(Resource.ResourceType type, int amount)
		{
			Refresh();
			_statsView.Twerk(GetBar(type), false);
		}

		private UILabel GetBar(Resource.ResourceType type)
		{
			switch (type)
			{
			case Resource.ResourceType.COINS:
				return _statsView.CoinsLabel;
			case Resource.ResourceType.STAMINA:
				return _statsView.StaminaLabel;
			case Resource.ResourceType.FOOD:
				return _statsView.FoodLabel;
			case Resource.ResourceType.XP:
			case Resource.ResourceType.LEVEL:
				// XP and level share the level label, which shows both values.
				return _statsView.LevelLabel;
			default:
				// Any other type, weight included, falls to the weight label.
				return _statsView.WeightLabel;
			}
		}

		private void Refresh()
		{
			if (HudView == null || !HudView.gameObject.activeSelf)
			{
				return;
			}

			LocalizationManager texts = LocalizationManager.Instance;
			// The coin label keeps its last text until the inventory is ready.
			if (InventoryManager.Instance.Ready())
			{
				_statsView.CoinsLabel.text = string.Format(texts.GetLocalizedEntry("$hud.coins.text"), InventoryManager.Instance.Coins);
			}

			float stamina = StatsManager.Instance.GetPercentResource(StatDataModel.EnumStatsType.STAMINA);
			float food = StatsManager.Instance.GetPercentResource(StatDataModel.EnumStatsType.FOOD);
			// Percentages arrive as fractions, so a stamina of 0.456 shows as 46.
			_statsView.StaminaLabel.text = string.Format(texts.GetLocalizedEntry("$hud.stamina.text"), Mathf.RoundToInt(stamina * 100f));
			_statsView.FoodLabel.text = string.Format(texts.GetLocalizedEntry("$hud.food.text"), Mathf.RoundToInt(food * 100f));
			_statsView.LevelLabel.text = string.Format(texts.GetLocalizedEntry("$hud.level.text"), PlayerManager.Instance.Level, Mathf.RoundToInt(PlayerManager.Instance.XpPercent * 100f));

			float weight = FitnessManager.Instance.CurrentWeight;
			// Weight is held in kilograms, and pounds are kilograms times 2.20462. For example, 70
			// kg shows as 154.3 lb.
			_statsView.WeightLabel.text = PlayerManager.Instance.IsMetricSystem
				? string.Format(texts.GetLocalizedEntry("$hud.weight.kg.text"), weight.ToString("0.0"))
				: string.Format(texts.GetLocalizedEntry("$hud.weight.lb.text"), (weight * 2.20462f).ToString("0.0"));

			SettingsGlobalsDataModel bubbles = SettingsGlobalsManager.Instance.GetSettings("ThinkingBubbleInfo");
			// Thresholds are percents in the settings but fractions here. A HungerPercent of 20
			// marks the pet hungry at food 0.20 or less.
			bool hungry = _hungerBubble && food <= bubbles.GetProperty<float>("HungerPercent") / 100f;
			bool tired = _tiredBubble && stamina <= bubbles.GetProperty<float>("StaminaPercent") / 100f;
			_statsView.BubbleLabel.gameObject.SetActive(hungry || tired);
			// When both bubbles apply, the hungry text wins. The text is set even while the bubble
			// is hidden.
			_statsView.BubbleLabel.text = texts.GetLocalizedEntry(hungry ? "$hud.bubble.hungry.text" : "$hud.bubble.tired.text");
		}
	}
}
