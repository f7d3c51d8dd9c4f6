/*
 * Keeps the food catalog and answers lookups on it. It registers with the game engine on Awake and
 * sorts the catalog by required player level in Initialize, so later filtered lists come out in
 * level order. It also prices food in coins from a per-type "CostPerLevel" setting and the
 * player's current level.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FoodItemsManager : DataManagerSingleton<FoodItemsManager, FoodItemDataModel>, ManagerInterface {
	/// <summary>
	/// Registers with the engine before the base Awake runs, so this manager takes part in the
	/// engine's initialize and ready cycle.
	/// </summary>
	public override void Awake() {
        MonoBehaviourSingleton<GameEngine>.Instance.AddManager(this);
	    base.Awake();
	}

    public void Initialize() {
        // Sorts ascending by unlock level, so the lists built by the Where queries below come out
        // lowest level first.
        itemList.Sort((g1, g2) => g1.PlayerLevel.CompareTo(g2.PlayerLevel));
    }

    public void PostInitialize() {
    }

	public bool Ready() {
		return true;
	}

	public FoodItemDataModel GetFoodDetails(string itemId) {
		// List.Find returns null when no item has this id, so callers must check the result.
		return itemList.Find(e => e.ItemId == itemId);
	}

    public FoodItemDataModel GetFoodDetailsByPrefab(string foodPrefabName)
    {
        return itemList.Find(e => e.PrefabName == foodPrefabName);
    }

	public List<FoodItemDataModel> GetFoodByPlayerLevelAndLocked(uint playerLevel) {
	    // Returns foods the player has reached but not yet unlocked. Example: at player level 4,
	    // foods needing levels 1 to 4 that are still locked are returned, and level 5 foods are
	    // not.
	    return itemList.Where(e=>e.PlayerLevel <= playerLevel && !e.Unlocked()).ToList();
	}

	public List<FoodItemDataModel> GetFoodsByType(FoodItemDataModel.EnumFoodType type) {
	    return itemList.Where(e=>e.EFoodType == type).ToList();
	}

	public uint GetCoinsFoodCPL(string foodName)
	{
		// Expects a known food id, since the model's type and level are read without a null check.
		var foodModel = GetFoodDetails(foodName);
		var settingsModel = MonoBehaviourSingleton<SettingsGlobalsManager>.Instance.GetSettings("CostPerLevel");
		var level = MonoBehaviourSingleton<PlayerManager>.Instance.Level;
		// The rate for each level still to go. Example: rate 10, food level 5, player 3 gives 20; a
		// player at or above the food's level pays nothing.
		return settingsModel.GetProperty<uint>(foodModel.EFoodType.ToString()) * (foodModel.PlayerLevel > level ? foodModel.PlayerLevel - level : 0);
	}
}
