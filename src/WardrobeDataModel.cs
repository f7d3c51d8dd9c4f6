using UnityEngine;

/// <summary>
/// A wearable; PrefabName is the Resources path of its PlayerWardrobe prefab.
/// </summary>
public class WardrobeDataModel : DurableShopItemDataModel
{
	public PlayerWardrobe LoadedWardrobeItem
	{
		get { return Resources.Load<PlayerWardrobe>(PrefabName); }
	}

	public override bool Purchased()
	{
		return MonoBehaviourSingleton<InventoryManager>.Instance.WardrobeItemsDictionary.ContainsKey(ItemId);
	}
}
