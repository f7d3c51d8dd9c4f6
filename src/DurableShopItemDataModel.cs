using PlayFab.ClientModels;

/// <summary>
/// A shop item bought once and kept.
/// </summary>
public abstract class DurableShopItemDataModel : ShopItemDataModel
{
	public DurableShopItemDataModel()
	{
	}

	public DurableShopItemDataModel(CatalogItem item)
		: base(item)
	{
	}

	/// <summary>
	/// Whether the player owns it; each kind of item is listed in its own part of the inventory.
	/// </summary>
	public abstract bool Purchased();
}
