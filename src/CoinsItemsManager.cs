/*
 * Registers with the game engine, then looks up coin packs in a list that Initialize sorts by
 * ascending award.
 */
using System.Collections.Generic;
using System.Linq;

public class CoinsItemsManager : DataManagerSingleton<CoinsItemsManager, CoinsDataModel>, ManagerInterface
{
	public override void Awake()
	{
		MonoBehaviourSingleton<GameEngine>.Instance.AddManager(this);
		base.Awake();
	}

	public void Initialize()
	{
		// The ascending order lets GetCoinsByAmount return the smallest pack that covers an
		// amount.
		itemList.Sort((CoinsDataModel c1, CoinsDataModel c2) => c1.CoinAward.CompareTo(c2.CoinAward));
	}

	public void PostInitialize()
	{
	}

	public bool Ready()
	{
		return true;
	}

	public CoinsDataModel GetCoinsDetails(string coinsName)
	{
		return itemList.Find((CoinsDataModel e) => e.ItemId == coinsName);
	}

	public CoinsDataModel GetCoinsByAmount(int amount)
	{
		// With awards 100, 500 and 1000, an amount of 300 gives 500, while 2000 matches nothing
		// and falls back to the last pack, 1000.
		CoinsDataModel coinsDataModel = itemList.Find((CoinsDataModel e) => e.CoinAward >= amount);
		if (coinsDataModel == null)
		{
			coinsDataModel = itemList[itemList.Count - 1];
		}
		return coinsDataModel;
	}

	public List<CoinsDataModel> GetCoinsSubset(int elements, int offset)
	{
		// An offset past the end yields an empty list.
		return itemList.Skip(offset).Take(elements).ToList();
	}
}
