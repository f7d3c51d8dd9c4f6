/*
 * Holds the powerup catalogue and the timers for two temporary powerup effects. Awake registers
 * with the engine, Initialize sorts the catalogue by ItemId, and the lookups then search that
 * list. AppyEffect either lengthens a running effect or restarts it from the current timestamp. It
 * stores each duration and start stamp under UserDataManager keys, then raises
 * PowerupTemporaryConsumed. The remaining-time getters recompute from those stored values on every
 * read, while infinite stamina and food are plain stored flags.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab.Json;
using PlayFab.ClientModels;

public class PowerupItemsManager : DataManagerSingleton<PowerupItemsManager, PowerupDataModel>, ManagerInterface
{
	public List<PowerupDataModel> Items
	{
		get
		{
			return itemList;
		}
	}

    public override void Awake()
    {
        GameEngine.Instance.AddManager(this);

        base.Awake();
        
    }

	public void Initialize()
	{
        // Uses ordinal, case-insensitive order; List.Sort is not stable, so ids that differ only
        // in case may end up in either order.
        itemList.Sort((p1, p2) => string.Compare(p1.ItemId, p2.ItemId, StringComparison.OrdinalIgnoreCase));
	}

	public void PostInitialize()
	{

	}

	public bool Ready()
	{
		return true;
	}

	public PowerupDataModel GetPowerupDetails(string powerupId)
	{
		// Returns the first entry whose ItemId matches exactly, case included, or the default
		// value when nothing matches.
		return itemList.Find(e => e.ItemId == powerupId);
	}

	public PowerupDataModel GetPowerupByType(string powerupType)
	{
		return itemList.Find(e => e.PowerupType == powerupType);
	}

	public List<PowerupDataModel> GetPowerupsByType(PowerupDataModel.EnumPowerupType type)
	{
		// Builds a new list on each call, which is empty when no item has that type.
		return itemList.Where(e => e.EPowerupType == type).ToList<PowerupDataModel>();
	}

	public void AppyEffect(PowerupDataModel.EnumPowerupType ePowerupType, long powerupTimeEffect)
	{
		// An active effect keeps its start stamp and gains duration: an effect started at 1000
		// with 60, given another 60 at 1030, becomes 120 long, leaving 120 - 30 = 90. An expired
		// or unset effect restarts from now instead.
		if (ePowerupType == PowerupDataModel.EnumPowerupType.NoWeightGain)
		{
			if (RemainingTimeNoWeightGain > 0)
			{
				TimeNoWeightGain += powerupTimeEffect;
			}
			else
			{
				ElapsedNoWeightGainTime = Utils.TimeUtils.Timestamp;
				TimeNoWeightGain = powerupTimeEffect;
			}
		}
		else if (ePowerupType == PowerupDataModel.EnumPowerupType.DoubleWeightLoss)
		{
			if (RemainingTimeDoubleWeightLoss > 0)
			{
				TimeDoubleWeightLoss += powerupTimeEffect;
			}
			else
			{
				ElapsedDoubleWeightLossTime = Utils.TimeUtils.Timestamp;
				TimeDoubleWeightLoss = powerupTimeEffect;
			}
		}

		// Raised after every call, including types that neither branch handles.
		GameEngine.Instance.EventManager.Raise(new GameEvents.PowerupTemporaryConsumed());
	}

	public long TimeNoWeightGain
	{
		get
		{
			return UserDataManager.Instance.GetUserData<long>("TimeNoWeightGain");        
		}
		private set
		{
            // Zero or negative durations are stored as -1, which the remaining-time getter reports
            // as no effect.
            UserDataManager.Instance.SetUserData<long>("TimeNoWeightGain", (value > 0 ? value : -1));
		}
	}

	public long ElapsedNoWeightGainTime
	{
		get
		{
			return UserDataManager.Instance.GetUserData<long>("ElapsedNoWeightGainTime");
		}
		private set
		{
			UserDataManager.Instance.SetUserData<long>("ElapsedNoWeightGainTime", (value > 0 ? value : 0));
		}
	}

	public long RemainingTimeNoWeightGain
	{
		get
		{
			// This is an invalid situation
			if (TimeNoWeightGain == -1)
			{
				return -1;
			}

			// Remaining time is the duration minus the time since the start stamp, clamped to
			// 0..duration. With a duration of 60 started at 1000, a clock reading of 1090 gives 0,
			// and a reading of 900 gives a raw 160 that is capped at 60.
			long elapsed = Utils.TimeUtils.Timestamp - ElapsedNoWeightGainTime;
			long remaining = TimeNoWeightGain - elapsed;

			// If the time for some reason became negative initially, then we should return 0
			if (remaining < 0)
				remaining = 0;

			// If the time became greated than the time limit for this power-up
			if (remaining > TimeNoWeightGain)
				remaining = TimeNoWeightGain;

			return remaining;
		}
	}

	public long TimeDoubleWeightLoss
	{
		get
		{
			return UserDataManager.Instance.GetUserData<long>("TimeDoubleWeightLoss");
		}
		private set
		{
			UserDataManager.Instance.SetUserData<long>("TimeDoubleWeightLoss", (value > 0 ? value : -1));
		}
	}

	public long ElapsedDoubleWeightLossTime
	{
		get
		{
			return UserDataManager.Instance.GetUserData<long>("ElapsedDoubleWeightLossTime");
		}
		private set
		{
			UserDataManager.Instance.SetUserData<long>("ElapsedDoubleWeightLossTime", (value > 0 ? value : 0));
		}
	}

	public long RemainingTimeDoubleWeightLoss
	{
		get
		{
			// This is an invalid situation
			if (TimeDoubleWeightLoss == -1)
			{
				return -1;
			}

			// Uses the same arithmetic, -1 marker and clamping as the no-weight-gain timer.
			long elapsed = Utils.TimeUtils.Timestamp - ElapsedDoubleWeightLossTime;
			long remaining = TimeDoubleWeightLoss - elapsed;

			// If the time for some reason became negative initially, then we should return 0
			if (remaining < 0)
				remaining = 0;

			// If the time became greated than the time limit for this power-up
			if (remaining > TimeDoubleWeightLoss)
				remaining = TimeDoubleWeightLoss;

			return remaining;
		}
	}

	public bool HasNoWeightGain
	{
		get
		{
            // True while the effect still has time left.
            return (RemainingTimeNoWeightGain > 0);
		}
	}

    /// <summary>
    /// This is a stored flag with a public setter; unlike the timed effects, nothing here expires
    /// it.
    /// </summary>
    public bool HasInfiniteStamina
    {
        get
        {
            return UserDataManager.Instance.GetUserData<bool>("HasInfiniteStamina");
        }
        set
        {
            UserDataManager.Instance.SetUserData<bool>("HasInfiniteStamina", value);
        }
    }

    public bool HasInfiniteFood
    {
        get
        {
            return UserDataManager.Instance.GetUserData<bool>("HasInfiniteFood");
        }
        set
        {
            UserDataManager.Instance.SetUserData<bool>("HasInfiniteFood", value);
        }
    }
}
