using System.Collections.Generic;
using PlayFab.ClientModels;
using PlayFab.Json;
using UnityEngine;
using Utils;

/// <summary>
/// A manager that keeps one list of data models, filled from title data (a JSON array of objects,
/// one model each) or from catalog items (shop item models).
/// </summary>
public class DataManagerSingleton<T, TModel> : MonoBehaviourSingleton<T>
	where T : MonoBehaviour
	where TModel : BaseDataModel, new()
{
	protected List<TModel> itemList = new List<TModel>();

	public virtual void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	public virtual void OnDestroy()
	{
		DebugLog.Info("[{0}] destroyed", GetType().Name);
	}

	public virtual void OnApplicationPause(bool paused)
	{
		DebugLog.Info("[{0}] paused {1}", GetType().Name, paused);
	}

	public virtual void OnApplicationQuit()
	{
		DebugLog.Info("[{0}] quit", GetType().Name);
	}

	public virtual void SetData(string data)
	{
		itemList.Clear();
		foreach (JsonObject item in (JsonArray)PlayFabSimpleJson.DeserializeObject(data))
		{
			TModel model = new TModel();
			model.parsedData = item;
			itemList.Add(model);
		}
		DebugLog.Info("[{0}] {1} items", GetType().Name, itemList.Count);
	}

	/// <summary>
	/// Adds the catalog item as a model, replacing one with the same ItemId.
	/// </summary>
	public void AddCatalogItem(CatalogItem item)
	{
		TModel model = new TModel();
		(model as ShopItemDataModel).SetCatalogItem(item);
		itemList.RemoveAll(m => (m as ShopItemDataModel).ItemId == item.ItemId);
		itemList.Add(model);
	}
}
