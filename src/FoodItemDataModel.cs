/*
 * Describes a shop food item. Its values are read from and written to a property store through
 * GetProperty and SetProperty, and the lists and the food type enum are cached on first read.
 * ApplyEffects carries out eating the item: unless a no-weight-gain timer blocks it, fat is added
 * or, with no fat, thinness is reduced, and a weight update event is raised. Food is then always
 * added and settings saved. Unlock handles coin purchases here and hands other unlock types to the
 * base class.
 */
using Utils;
using System.Collections.Generic;

public class FoodItemDataModel : UnlockableShopItemDataModel
{
	public enum EnumFoodType
	{
		NONE = 0,
		[FieldAlias("fast")]
		FAST,
		[FieldAlias("normal")]
		NORMAL,
		[FieldAlias("healthy")]
		HEALTHY,
	}
	
	public bool IsDrink
	{
		get
		{
			// Defaults to false when the store holds no value.
			return GetProperty<bool>(false);
		}
		set
		{
			SetProperty(value);
		}
	}
	
	public bool UseSpoon
	{
		get
		{
			return GetProperty<bool>(false);
		}
		set
		{
			SetProperty(value);
		}
	}
	
	public int FoodId
	{
		get
		{
			return GetProperty<int>(0);
		}
		private set
		{
			SetProperty(value);
		}
	}

	public int OrderId
	{
		get
		{
			return GetProperty<int>(0);
		}
		private set
		{
			SetProperty(value);
		}
	}
	
	private List<string> stats;
	public List<string> Stats
	{
		get
		{
			if(stats == null)
			{
				stats = GetList<string>("Stats");
			}
			return stats;
		}
	}
	
	public int Food
	{
		get
		{
			return GetProperty<int>(0);
		}
		private set
		{
			SetProperty(value);
		}
	}
	
	public float Fat
	{
		get
		{
			return GetProperty<float>(0);
		}
		private set
		{
			SetProperty(value);
		}
	}
	
	public float Thin
	{
		get
		{
			return GetProperty<float>(0);
		}
		private set
		{
			SetProperty(value);
		}
	}
	
	public string FoodType
	{
		get
		{
			return GetProperty<string>(string.Empty);
		}
		private set
		{
			SetProperty(value);
		}
	}
	
	private List<string> modifiers;
	public List<string> Modifiers
	{
		get
		{
			if(modifiers == null)
			{
				modifiers = GetList<string>("Modifiers");
			}
			return modifiers;
		}
	}
	
	private EnumFoodType _eFoodType = EnumFoodType.NONE;
	public EnumFoodType EFoodType
	{
		get
		{
			// NONE also means not yet parsed, so a type that parses to NONE is parsed again on
			// every read.
			if(_eFoodType == EnumFoodType.NONE)
			{
				_eFoodType = EnumUtils.ToEnum<EnumFoodType>(FoodType);
			}
			return _eFoodType;
		}
	}

	/// <summary>
	/// Applies the effects and returns true whatever value is passed.
	/// </summary>
	public bool CheckAndApplyEffects(float value, float multiplier = 1)
	{
		ApplyEffects(multiplier);
		return true;
	}

	public void ApplyEffects(float multiplier = 1)
	{
		// Weight changes are skipped while the no-weight-gain timer is positive or equals -1.
		if( (PowerupItemsManager.Instance.RemainingTimeNoWeightGain <= 0) && (PowerupItemsManager.Instance.RemainingTimeNoWeightGain != -1) )
		{
			float lastWeight = FitnessManager.Instance.CurrentWeight;
			float currentFat = StatsManager.Instance.GetCurrentResource(StatDataModel.EnumStatsType.FAT);
			
			// Fat only grows once some fat exists; otherwise the item lowers the thin resource
			// instead.
			if(currentFat > 0.0f)
			{
				StatsManager.Instance.AddResource(StatDataModel.EnumStatsType.FAT, Fat, multiplier);
			}
			else
			{
				StatsManager.Instance.AddResource(StatDataModel.EnumStatsType.THIN, -Thin, multiplier);
			}
			
			EventManager em = GameEngine.Instance.EventManager;
			GameEvents.WeightUpdateEvent newEvent = new GameEvents.WeightUpdateEvent();
			newEvent.Weight = FitnessManager.Instance.CurrentWeight;
			// Positive when weight went down.
			newEvent.LbsLost = (lastWeight - FitnessManager.Instance.CurrentWeight) * 2.20462f;	// Converting in LBs.
			newEvent.Delay = 0;
			em.Raise(newEvent);
		}
		StatsManager.Instance.AddResource(StatDataModel.EnumStatsType.FOOD, Food, multiplier);
		GameEngine.Instance.SaveSettings();
	}
	
	public override void Unlock(UnlockType type, ItemUnlockCallback callback)
	{
		// If the player has fewer coins than the cost, the method returns without calling
		// callback.
		if(type == UnlockType.Coins)
		{
			uint cost = GetFoodCoins();
			if(InventoryManager.Instance.Coins >= cost)
			{
				PlayFabManager.Instance.UnlockItems(new string[] { ItemId }, cost, true, 
					(bool success, string errorMessage, uint coinsReward, List<string> unlockedItems, List<string> grantedItems) => 
					{
						callback(success, errorMessage);
						// Server sync runs after the callback whether or not the unlock succeeded.
						UserDataManager.Instance.SyncToServer();
					});
			}
		}
		else
		{
			base.Unlock(type, callback);
		}
	}

	public uint GetFoodCoins()
	{
		// In fixed-cost mode the item's own Coins is used; otherwise the food manager prices it by
		// ItemId.
		uint cost = SettingsGlobalsManager.Instance.IsCostFixed() ? Coins : FoodItemsManager.Instance.GetCoinsFoodCPL(ItemId);
		return cost;
	}
}
