using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The activities and their props (equipment levels) from the catalog. An activity's level is the
/// level of the prop the player owns for it (set from the inventory), 0 while it has none.
/// </summary>
public class ActivityManager : DataManagerSingleton<ActivityManager, ActivityDataModel>
{
	private Dictionary<string, PropDataModel> props = new Dictionary<string, PropDataModel>();

	public ActivityDataModel CurrentActivity { get; set; }

	public uint MaxActivityLevel
	{
		get { return props.Count > 0 ? props.Values.Max(p => p.Level) : 0; }
	}

	public void AddPropItems(Dictionary<string, PropDataModel> propItems)
	{
		foreach (KeyValuePair<string, PropDataModel> prop in propItems)
		{
			props[prop.Key] = prop.Value;
		}
		Utils.DebugLog.Info("[ActivityManager] {0} activities, {1} props", itemList.Count, props.Count);
	}

	public ActivityDataModel GetActivity(string itemId)
	{
		return itemList.Find(a => a.ItemId == itemId);
	}

	public PropDataModel GetProp(string itemId)
	{
		PropDataModel prop;
		props.TryGetValue(itemId, out prop);
		return prop;
	}

	public uint GetActivityLevel(string itemId)
	{
		ActivityDataModel activity = GetActivity(itemId);
		if (activity == null || activity.CurrentProp == null)
		{
			return 0;
		}
		return activity.CurrentProp.Level;
	}

	/// <summary>
	/// The price of reaching the prop's level from the activity's current level: the coins of every
	/// level of that activity in between, the prop's own level included.
	/// </summary>
	public uint GetCoinsActivityCPL(string activityId, PropDataModel prop)
	{
		uint currentLevel = GetActivityLevel(activityId);
		uint coins = 0;
		foreach (PropDataModel level in props.Values)
		{
			if (level.ActivityId == activityId && level.Level > currentLevel && level.Level <= prop.Level)
			{
				coins += level.Coins;
			}
		}
		return coins;
	}

	/// <summary>
	/// The activities started from the given game state (catalog custom data "HostGameState").
	/// </summary>
	public List<ActivityDataModel> FilteredActivityForGameState(string gameStateName)
	{
		return itemList.Where(a => a.GetProperty<string>(string.Empty, "HostGameState") == gameStateName).ToList();
	}
}
