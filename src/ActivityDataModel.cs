using System;
using System.Collections.Generic;
using PlayFab.Json;

/// <summary>
/// An activity (gym, sleep, yoga, kitchen) from the catalog. CustomData: "GameState" (the class
/// run for it, built with this model), "IsGymActivity", "CameraSettings" (an object) and "Props"
/// (its props' ItemIds, one per level).
/// </summary>
public class ActivityDataModel : DurableShopItemDataModel
{
	private CameraSettingsDataModel cameraSettings;
	private List<string> props;

	public Type GameStateClassType
	{
		get { return Type.GetType(GetProperty<string>(null, "GameState")); }
	}

	public bool IsGymActivity
	{
		get { return GetProperty(false); }
	}

	public CameraSettingsDataModel CameraSettings
	{
		get { return cameraSettings ?? (cameraSettings = new CameraSettingsDataModel(GetProperty<JsonObject>())); }
	}

	public List<string> Props
	{
		get { return props ?? (props = GetList<string>("Props")); }
	}

	/// <summary>
	/// The highest-level prop the player owns, as the inventory reports them.
	/// </summary>
	public PropDataModel CurrentProp { get; private set; }

	public void SetCurrentProp(PropDataModel prop)
	{
		if (CurrentProp == null || prop.Level >= CurrentProp.Level)
		{
			CurrentProp = prop;
		}
	}

	public PropDataModel GetPropData(string propId)
	{
		return MonoBehaviourSingleton<ActivityManager>.Instance.GetProp(propId);
	}

	/// <summary>
	/// The prop of that level; null when there is none (level 0 = not bought).
	/// </summary>
	public PropDataModel GetPropData(uint level)
	{
		foreach (string propId in Props)
		{
			PropDataModel prop = GetPropData(propId);
			if (prop != null && prop.Level == level)
			{
				return prop;
			}
		}
		return null;
	}

	/// <summary>
	/// The Resources path of that level's prop; null when there is none.
	/// </summary>
	public string GetPropName(uint level)
	{
		PropDataModel prop = GetPropData(level);
		return prop != null ? prop.PrefabName : null;
	}

	public override bool Purchased()
	{
		return MonoBehaviourSingleton<InventoryManager>.Instance.ActivityItemsDictionary.ContainsKey(ItemId);
	}

	/// <summary>
	/// Buys it for its price in coins; the inventory is fetched again before callback runs.
	/// </summary>
	public void Purchase(Action<bool, string> callback)
	{
		MonoBehaviourSingleton<PlayFabManager>.Instance.PurchaseItem(ItemId, (int)Coins,
			(bool success, string errorMessage, uint coinsReward, List<string> unlockedItems, List<string> grantedItems) => callback(success, errorMessage));
	}
}
