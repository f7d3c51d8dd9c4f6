using System;
using System.Collections.Generic;
using PlayFab.ClientModels;

/// <summary>
/// A catalog item: ItemId, names and the coin price come from the catalog entry, the rest from its
/// CustomData.
/// </summary>
public class ShopItemDataModel : BaseDataModel
{
	protected CatalogItem itemData;

	public ShopItemDataModel()
	{
	}

	public ShopItemDataModel(CatalogItem item)
	{
		SetCatalogItem(item);
	}

	public string ItemId
	{
		get { return itemData.ItemId; }
	}

	public string DisplayName
	{
		get { return itemData.DisplayName; }
	}

	public string Description
	{
		get { return itemData.Description; }
	}

	/// <summary>
	/// The price in coins ("CO"); 0 when the item has none.
	/// </summary>
	public uint Coins
	{
		get
		{
			uint price;
			return itemData.VirtualCurrencyPrices != null && itemData.VirtualCurrencyPrices.TryGetValue("CO", out price) ? price : 0;
		}
	}

	public string PrefabName
	{
		get { return GetProperty(string.Empty); }
	}

	/// <summary>
	/// A display name starting with "$" is a localization key.
	/// </summary>
	public virtual string LocalizedDisplayName
	{
		get
		{
			string name = DisplayName;
			return name != null && name.StartsWith("$") ? UI.LocalizationManager.Instance.GetLocalizedEntry(name) : name;
		}
	}

	/// <summary>
	/// Buys this item at a price the server decides for reason (e.g. an upgrade discount).
	/// </summary>
	public void PurchaseDiscounted(string reason, Action<bool, string> callback)
	{
		MonoBehaviourSingleton<PlayFabManager>.Instance.PurchaseDiscountedItems(new string[] { ItemId }, reason,
			(bool success, string errorMessage, uint coinsReward, List<string> unlockedItems, List<string> grantedItems) => callback(success, errorMessage));
	}

	internal void SetCatalogItem(CatalogItem item)
	{
		itemData = item;
		parsedData = new BaseDataModel(item.CustomData).parsedData;
	}
}
