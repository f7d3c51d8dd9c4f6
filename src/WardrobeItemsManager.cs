using System.Collections.Generic;

/// <summary>
/// The wardrobe items from the catalog. The item the player wears is kept in user data
/// ("CurrentWardrobe", its ItemId); an item no longer owned is not worn.
/// </summary>
public class WardrobeItemsManager : DataManagerSingleton<WardrobeItemsManager, WardrobeDataModel>
{
	private const string CurrentWardrobeKey = "CurrentWardrobe";

	public List<WardrobeDataModel> Items
	{
		get { return itemList; }
	}

	public WardrobeDataModel CurrentWardrobe
	{
		get
		{
			WardrobeDataModel wardrobe = GetWardrobeDetails(UserDataManager.Instance.GetUserData<string>(CurrentWardrobeKey, string.Empty));
			return wardrobe != null && wardrobe.Purchased() ? wardrobe : null;
		}
		set
		{
			UserDataManager.Instance.SetUserData<string>(CurrentWardrobeKey, value != null ? value.ItemId : string.Empty);
		}
	}

	public WardrobeDataModel GetWardrobeDetails(string itemId)
	{
		return itemList.Find(w => w.ItemId == itemId);
	}
}
