using System.Collections.Generic;
using PlayFab.Json;

/// <summary>
/// A shop item that unlocks at PlayerLevel, or earlier for coins.
/// </summary>
public class UnlockableShopItemDataModel : ShopItemDataModel
{
	public uint PlayerLevel
	{
		get { return GetProperty<uint>(0); }
	}

	/// <summary>
	/// Unlocks it now for its price in coins.
	/// </summary>
	public virtual void Unlock(UnlockType type, ItemUnlockCallback callback)
	{
		MonoBehaviourSingleton<PlayFabManager>.Instance.UnlockItems(new string[] { ItemId }, Coins, true,
			(bool success, string errorMessage, uint coinsReward, List<string> unlockedItems, List<string> grantedItems) => callback(success, errorMessage));
	}

	/// <summary>
	/// Whether the server lists it in the read-only "UnlockedItems" (a JSON array of ItemIds).
	/// </summary>
	public bool Unlocked()
	{
		string unlocked = MonoBehaviourSingleton<PlayFabManager>.Instance.GetReadOnlyData<string>("UnlockedItems");
		return !string.IsNullOrEmpty(unlocked) && ((JsonArray)PlayFabSimpleJson.DeserializeObject(unlocked)).Contains(ItemId);
	}
}
