/*
 * Holds the player's PlayFab inventory and virtual currencies, mapped onto local catalog models.
 * SetInventory rebuilds the item dictionaries from PlayFab item instances by their class name, and
 * SetVirtualCurrencies swaps in the currency table. The manager is Ready only after both have been
 * called. Consuming an item returns a predicted remaining amount at once, sends a ConsumeItem
 * request, and updates or removes the local entry when PlayFab replies.
 */
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using Utils;

/// <summary>
/// Pairs the usable count with the PlayFab instance id that ConsumeItem requests need.
/// </summary>
public class InventoryEntry {
    public int Amount;
    public string ItemInstanceId;
}

public class InventoryManager : MonoBehaviourSingleton<InventoryManager>, ManagerInterface {
    private bool currencyReady;
    private bool itemsReady;
    
    /// <summary>
    /// Virtual currency codes mapped to balances; Coins reads the "CO" entry.
    /// </summary>
    public Dictionary<string, int> CurrencyDictionary;
    /// <summary>
    /// Keyed by the catalog model returned by FoodItemsManager, so lookups must use the instance
    /// that GetFoodDetails returns.
    /// </summary>
    public Dictionary<FoodItemDataModel, InventoryEntry> FoodItemsDictionary;
    public Dictionary<PowerupDataModel, InventoryEntry> PowerupItemsDictionary;
    public Dictionary<string, WardrobeDataModel> WardrobeItemsDictionary;
    public Dictionary<string, PropDataModel> PropItemsDictionary;
    public Dictionary<string, ActivityDataModel> ActivityItemsDictionary;

    public uint Coins {
        get { return (uint)CurrencyDictionary["CO"]; }
    }
    
    /// <summary>
    /// Item ids of owned special packs; only ids are kept, not models.
    /// </summary>
    public List<string> SpecialPackItems;
    
    public void Awake() {
        MonoBehaviourSingleton<GameEngine>.Instance.AddManager(this);
        
        // Everything is created empty in Awake, so other managers can read these before the first
        // PlayFab data arrives.
        CurrencyDictionary = new Dictionary<string, int>();
        FoodItemsDictionary = new Dictionary<FoodItemDataModel, InventoryEntry>();
        PowerupItemsDictionary = new Dictionary<PowerupDataModel, InventoryEntry>();
        WardrobeItemsDictionary = new Dictionary<string, WardrobeDataModel>();
        PropItemsDictionary = new Dictionary<string, PropDataModel>();
        ActivityItemsDictionary = new Dictionary<string, ActivityDataModel>();
        SpecialPackItems = new List<string>();
    }

    public void Initialize() {
    }
    
    public void PostInitialize() {}

	public bool Ready() {
	    // Both SetVirtualCurrencies and SetInventory must have run before the engine treats
	    // inventory as ready.
	    return currencyReady && itemsReady;
	}

    public void SetInventory(List<ItemInstance> list) {
        // Each call replaces the whole item state rather than merging with what was there. The
        // currency table is left alone.
        FoodItemsDictionary.Clear();
        PowerupItemsDictionary.Clear();
        WardrobeItemsDictionary.Clear();
        ActivityItemsDictionary.Clear();
        PropItemsDictionary.Clear();
        SpecialPackItems.Clear();
        
        for (int i = 0; i < list.Count; i++)
        {
            ItemInstance item = list[i];
            // Instances whose class is not one of these names are skipped, as are ids the catalog
            // managers do not know.
            switch(item.ItemClass)
            {
                case "FoodItemDataModel":
                    FoodItemDataModel foodData = MonoBehaviourSingleton<FoodItemsManager>.Instance.GetFoodDetails(item.ItemId);
                    if(foodData != null)
                    {
                        InventoryEntry newItem = new InventoryEntry()
                        {
                            Amount = item.RemainingUses ?? 0,
                            ItemInstanceId = item.ItemInstanceId
                        };
                        FoodItemsDictionary.Add (foodData, newItem);
                    }
                    break;
                case "PowerupDataModel":
                    PowerupDataModel powerUpData = MonoBehaviourSingleton<PowerupItemsManager>.Instance.GetPowerupDetails(item.ItemId);
                    if(powerUpData != null)
                    {
                        InventoryEntry newItem = new InventoryEntry()
                        {
                            Amount = item.RemainingUses ?? 0,
                            ItemInstanceId = item.ItemInstanceId
                        };
                        PowerupItemsDictionary.Add(powerUpData, newItem);
                    }
                    break;
                case "WardrobeDataModel":
                    WardrobeDataModel wardrobeItem = MonoBehaviourSingleton<WardrobeItemsManager>.Instance.GetWardrobeDetails(item.ItemId);
                    if(wardrobeItem != null)
                    {
                        WardrobeItemsDictionary.Add(wardrobeItem.ItemId, wardrobeItem);
                    }
                    break;
                case "ActivityDataModel":
                    ActivityDataModel activityItem = MonoBehaviourSingleton<ActivityManager>.Instance.GetActivity(item.ItemId);
                    if(activityItem != null)
                    {
                        ActivityItemsDictionary.Add(activityItem.ItemId, activityItem);
                    }
                    break;
                case "PropDataModel":
                    PropDataModel propItem = MonoBehaviourSingleton<ActivityManager>.Instance.GetProp(item.ItemId);
                    if(propItem != null)
                    {
                        PropItemsDictionary.Add(propItem.ItemId, propItem);
                        // also set current prop in activity
                        ActivityDataModel activity = MonoBehaviourSingleton<ActivityManager>.Instance.GetActivity(propItem.ActivityId);
                        activity.SetCurrentProp(propItem);
                    }
                    break;
                case "SpecialPackDataModel":
                    SpecialPackItems.Add(item.ItemId);
                    break;
            }
        }

        itemsReady = true;
        
        // notify
        MonoBehaviourSingleton<GameEngine>.Instance.EventManager.Raise(new GameEvents.ActivitiesUpdated());
        DebugLog.Info("[InventoryManager] Got items");
    }

    public void SetVirtualCurrencies(Dictionary<string, int> list) {
        // The table passed in is stored as given and becomes the live currency table.
        CurrencyDictionary = list;
        // Raised before currencyReady is set, reporting the coin balance with a change of 0.
        MonoBehaviourSingleton<GameEngine>.Instance.EventManager.Raise(new GameEvents.ResourcesEvent()
        {
            ResourceType = Resource.ResourceType.COINS,
            CurrentValue = Coins,
            Amount = 0f,
            Source = "InventoryManager.SetVirtualCurrencies"
        });
        currencyReady = true;

        DebugLog.Info("[InventoryManager] Got virtual currencies");
    }
    
    public int GetPowerupItemAmount(PowerupDataModel.EnumPowerupType type) {
        // Returns the amount of the first powerup of this type, or 0 when none is owned.
        foreach (KeyValuePair<PowerupDataModel, InventoryEntry> entry in PowerupItemsDictionary) {
            if(entry.Key.EPowerupType == type) {
                return entry.Value.Amount;
            }
        }
        return 0;
    }

    public PowerupDataModel GetPowerupItem(PowerupDataModel.EnumPowerupType type) {
        foreach (KeyValuePair<PowerupDataModel, InventoryEntry> entry in PowerupItemsDictionary) {
            if(entry.Key.EPowerupType == type) {
                return entry.Key;
            }
        }
        return null;
    }

    public int RemoveItemFromInventory(FoodItemDataModel item, int amount)
    {
        // Requires the item to be in the inventory, since the indexer throws for a missing key.
        InventoryEntry inventory = FoodItemsDictionary[item];
        // A prediction made before the server replies. Example: 3 owned, consuming 5 gives
        // Clamp(-2, 0, 3) = 0.
        int finalAmount = UnityEngine.Mathf.Clamp(inventory.Amount - amount, 0, inventory.Amount);
        
        ConsumeItemRequest request = new ConsumeItemRequest()
        {
            ItemInstanceId = inventory.ItemInstanceId,
            ConsumeCount = amount
        };
        // The item id passed as custom data comes back in the result, so the callback can find
        // which entry to update.
        PlayFabClientAPI.ConsumeItem(request, OnConsumeFood, OnConsumeItemError, item.ItemId);
        
        return finalAmount;
    }

    private void OnConsumeFood(ConsumeItemResult result)
    {
        FoodItemDataModel item = MonoBehaviourSingleton<FoodItemsManager>.Instance.GetFoodDetails(result.CustomData as string);

        // The server's remaining count replaces the local one, and an entry at zero is removed so
        // it no longer counts as owned.
        if (result.RemainingUses > 0)
        {
            FoodItemsDictionary[item].Amount = result.RemainingUses;
        }
        else
        {
            FoodItemsDictionary.Remove(item);
        }
    }

    private void OnConsumePowerup(ConsumeItemResult result)
    {
        PowerupDataModel powerup = MonoBehaviourSingleton<PowerupItemsManager>.Instance.GetPowerupDetails(result.CustomData as string);
        if (result.RemainingUses > 0)
        {
            PowerupItemsDictionary[powerup].Amount = result.RemainingUses;
        }
        else
        {
            PowerupItemsDictionary.Remove(powerup);
        }
    }
    
    private void OnConsumeItemError(PlayFabError error)
    {
        // Only logs the error; the local amount stays as it was before the request.
        DebugLog.Error("[InventoryManager] got PlayFab error: {0}", error.ErrorMessage);
    }
    
    public int RemoveItemFromInventory(PowerupDataModel item, int amount)
    {
		// Refill powerups with a timed effect are swapped for the catalog instance from
		// PowerupItemsManager, the same kind of instance SetInventory used as the key.
		if (item.EPowerupType == PowerupDataModel.EnumPowerupType.HungerRefill ||
		    item.EPowerupType == PowerupDataModel.EnumPowerupType.StaminaRefill) {
		    if (item.PowerupEffectTime != -1) {
		        item = MonoBehaviourSingleton<PowerupItemsManager>.Instance.GetPowerupDetails(item.ItemId);
		    }
		}
		
		InventoryEntry inventory = PowerupItemsDictionary[item];
        int finalAmount = UnityEngine.Mathf.Clamp(inventory.Amount - amount, 0, inventory.Amount);
        
        ConsumeItemRequest request = new ConsumeItemRequest()
        {
            ItemInstanceId = inventory.ItemInstanceId,
            ConsumeCount = amount
        };
        PlayFabClientAPI.ConsumeItem(request, OnConsumePowerup, OnConsumeItemError, item.ItemId);
        
        return finalAmount;
    }

    public bool HasBoughtStamina ()
    {
        foreach (KeyValuePair<PowerupDataModel, InventoryEntry> entry in PowerupItemsDictionary) 
        {
            // True if any stamina refill entry exists, whatever its amount.
            if (entry.Key.EPowerupType == PowerupDataModel.EnumPowerupType.StaminaRefill) 
            {
                return true;
            }
        }
        return false;
    }
}
