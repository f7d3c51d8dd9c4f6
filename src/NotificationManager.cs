using System;
using Utils;

/// <summary>
/// Local notifications. While the game is in the background, the pet announces when its food will
/// have drained to the level at which it goes for a cheat meal; coming back cancels it.
/// </summary>
public class NotificationManager : MonoBehaviourSingleton<NotificationManager>
{
	private DateTime? hungryNotificationDate;

	public float FoodLimitForCheatMeal { get; set; } = 0.2f;

	public void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	public void OnApplicationPause(bool paused)
	{
		if (paused)
		{
			ScheduleHungryNotification();
		}
		else
		{
			CancelNotifications();
		}
	}

	public void OnApplicationQuit()
	{
		ScheduleHungryNotification();
	}

	private void ScheduleHungryNotification()
	{
		BaseStat food = StatsManager.Instance.GetStat(StatDataModel.EnumStatsType.FOOD);
		if (food == null || food.Max <= 0)
		{
			return;
		}

		float percent = food.Value / food.Max;
		float minutesToEmpty = food.GetTimeToMinValue();
		if (percent <= FoodLimitForCheatMeal || float.IsInfinity(minutesToEmpty) || float.IsNaN(minutesToEmpty))
		{
			return;
		}

		float seconds = minutesToEmpty * 60f * (percent - FoodLimitForCheatMeal) / percent;
		hungryNotificationDate = DateTime.UtcNow.AddSeconds(seconds);
		DebugLog.Info("[NotificationManager] $notification.hungry.text scheduled for {0:u}", hungryNotificationDate.Value);
	}

	private void CancelNotifications()
	{
		if (hungryNotificationDate.HasValue)
		{
			DebugLog.Info(hungryNotificationDate.Value <= DateTime.UtcNow ? "[NotificationManager] $notification.hungry.text was shown" : "[NotificationManager] $notification.hungry.text cancelled");
			hungryNotificationDate = null;
		}
	}
}
