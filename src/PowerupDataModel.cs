/*
 * Shop item model for power-ups that reads its type and effect time from item properties, builds a
 * display label, and applies its effect through StatsManager or PowerupItemsManager before saving
 * settings.
 */
using UnityEngine;
using Utils;

public class PowerupDataModel : ShopItemDataModel {

	public enum EnumPowerupType {
		/// <summary>
		/// NONE (0) also marks the cached type as not yet parsed.
		/// </summary>
		NONE = 0,
		[FieldAlias("staminarefill")]
		StaminaRefill,
		[FieldAlias("hungerrefill")]
		HungerRefill,
		[FieldAlias("noweightgain")]
		NoWeightGain,
		[FieldAlias("doubleweightloss")]
		DoubleWeightLoss
	}

	private EnumPowerupType _ePowerupType;
	
	#region Properties
	public string PowerupType { get { return GetProperty<string>(string.Empty, "Type");} }
	/// <summary>
	/// Parsed from the Type property on first read and cached; a result of NONE is parsed again on
	/// each read.
	/// </summary>
	public EnumPowerupType EPowerupType { get {	
			if(_ePowerupType == EnumPowerupType.NONE) 
				_ePowerupType = Utils.EnumUtils.ToEnum<EnumPowerupType>(PowerupType); 
			return _ePowerupType; 
		}
	}
	/// <summary>
	/// Number of bundled items, or 1 when there is no bundle.
	/// </summary>
	public int PowerupAmount { get { return itemData.Bundle != null && itemData.Bundle.BundledItems != null ? itemData.Bundle.BundledItems.Count : 1; } }
	public int PowerupEffectTime { get { return GetProperty<int>("PowerupEffectTime");} }
	/// <summary>
	/// A positive effect time in seconds is shown in days, so 172800 gives "2X". A time of -1 shows
	/// "∞"; otherwise the amount is shown.
	/// </summary>
	public override string LocalizedDisplayName { 
		get { 
			string displayName = base.LocalizedDisplayName;
			if (PowerupEffectTime > 0) {
				displayName = string.Format("{0}X", PowerupEffectTime/86400);
			}
			else if(PowerupEffectTime==-1)
			{
				displayName = "∞";
			}
			else 
			{
				displayName = PowerupAmount == -1 ? "∞" : PowerupAmount+"X";
			}
			return displayName;
		}
	}
	#endregion

	/// <summary>
	/// Applies the effects and always returns true; value is not read.
	/// </summary>
	public bool CheckAndApplyEffects(float value, float multiplier=1) {

		ApplyEffects(multiplier);
		
		return true;
	}

	/// <summary>
	/// Refills fill stamina or food to maximum storage and, with an effect time of -1, also set the
	/// infinite flag. Timed types pass their effect time to PowerupItemsManager.
	/// </summary>
	public void ApplyEffects(float multiplier=1) {
		switch(EPowerupType) {
			case EnumPowerupType.StaminaRefill:
				if (PowerupEffectTime == -1)
					MonoBehaviourSingleton<PowerupItemsManager>.Instance.HasInfiniteStamina = true;
				MonoBehaviourSingleton<StatsManager>.Instance.AddResource(
				 StatDataModel.EnumStatsType.STAMINA,
				 MonoBehaviourSingleton<StatsManager>.Instance.GetMaxResourceStorage(
					 StatDataModel.EnumStatsType.STAMINA),
					1);
				break;

			case EnumPowerupType.HungerRefill:
				if(PowerupEffectTime == -1)
					MonoBehaviourSingleton<PowerupItemsManager>.Instance.HasInfiniteFood = true;
				MonoBehaviourSingleton<StatsManager>.Instance.AddResource(
				 StatDataModel.EnumStatsType.FOOD,
				 MonoBehaviourSingleton<StatsManager>.Instance.GetMaxResourceStorage(
					 StatDataModel.EnumStatsType.FOOD),
					1);
				break;

			case EnumPowerupType.NoWeightGain:
			case EnumPowerupType.DoubleWeightLoss:
				MonoBehaviourSingleton<PowerupItemsManager>.Instance.AppyEffect(EPowerupType, PowerupEffectTime);
				break;
		}

		MonoBehaviourSingleton<GameEngine>.Instance.SaveSettings();
	}
}
