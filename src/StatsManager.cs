/*
 * Owns the live stat objects and the save and restore cycle around app pause and quit. SetData
 * parses the definitions, and PrepareStats builds one stat object per definition by reflection
 * into readyData. InitializeStats later moves them into initializedData, the only list that Update
 * ticks, that lookups search and that saves cover. Pausing saves every initialized stat; resuming
 * restores each one and then clears the stored suspend time.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Utils;

public class StatsManager : DataManagerSingleton<StatsManager, StatDataModel>, ManagerInterface {

	/// <summary>
	/// Set once SetData has built the stats; until then SaveStats only logs.
	/// </summary>
	private bool ready = false;
    /// <summary>
    /// Turns true during the first Update that ticks at least one initialized stat with auto update
    /// on, and never goes back to false.
    /// </summary>
    private bool isReadyCurrentStats = false;
	private bool autoUpdate = true;

	private List<BaseStat> readyData = new List<BaseStat>();
	private List<BaseStat> initializedData = new List<BaseStat>();
	private Queue<string> autoUpdateReason = new Queue<string>();

	public override void Awake()
	{
		GameEngine.Instance.AddManager(this);

        base.Awake();
    }

	private void PrepareStats(List<StatDataModel> statList)
	{
		for (var i = 0; i < statList.Count; i++)
		{
			var statDataModel = statList[i];
			// The type named by StatType must have a constructor taking a StatDataModel. If that
			// type is not a BaseStat, the as cast yields null, and the null is still added.
			var stat = Activator.CreateInstance( statDataModel.StatClassType, new object[] {statDataModel}) as BaseStat;
			readyData.Add(stat);

			DebugLog.Info("[StatManager]: Created {0} for {1}", statList[i].StatType, statList[i].Name);
		}
    }

	public void Update()
	{
		if (autoUpdate)
		{
			for (var i = 0; i < initializedData.Count; i++)
			{
                isReadyCurrentStats = true;
                var stat = initializedData[i];
				stat.Update();
			}

		} 
	}

	public override void SetData(string data)
	{
        
        base.SetData(data);
		// itemList is filled by base.SetData, so that call must come first.
		this.PrepareStats(itemList);
		ready = true;
	}

	public void SaveStats()
	{
		if (ready)
		{
			for (var i = 0; i < initializedData.Count; i++)
			{
				var stat = initializedData[i];
				stat.Save();
			}


			DebugLog.Info("[StatsManager] Saved Stats {0}", DateTime.Now);
		} 
		else 
		{
			DebugLog.Info("[StatsManager] not ready to save Stats, no data set!");
		}

	}

	public void RestoreStats()
	{
		if (initializedData.Count == 0)
		{
			DebugLog.Info ("[StatsManager] The stats data hasn't been initialized.");
			return;
		}

		for (var i = 0; i < initializedData.Count; i++)
		{
			var stat = initializedData[i];
			stat.Restore();
		}

		Timers.ResetElapsedSuspendTime();

		DebugLog.Info("[StatsManager] Restored Stats {0}", DateTime.Now);
	}

	public BaseStat GetStat(string name)
	{
        // Matches Name case-insensitively and returns null when no initialized stat has that name,
        // so stats still waiting in readyData are never found.
        return initializedData.Find((t) => { return name.ToLowerInvariant().Equals(t.Name.ToLowerInvariant()); });
	}

    public BaseStat GetStat(StatDataModel.EnumStatsType statType)
    {
        return initializedData.Find((t) => { return t.StatType == statType; });
    }

	public void SetAutoUpdate(bool update, string reason = null)
	{
		autoUpdate = update;
	}

	public void AddModifiers(Dictionary<string, List<BaseStat.Modifier>> modifiers) {
		if (modifiers == null) {
			return;
		}
		foreach (string name in modifiers.Keys) {
			// Names with no matching stat are skipped without a log.
			BaseStat stat = GetStat(name);
			if (stat != null) {
				for (var i = 0; i < modifiers[name].Count; i++) {
					BaseStat.Modifier modifier = modifiers[name][i];
					stat.AddModifier(modifier);
					DebugLog.Info("[StatsManager] Added {0} modifier {1} for property {2} = {3}", stat.Name, modifier.id, modifier.property, modifier.value);
				}
			}
		}

	}

	public void RemoveModifiers(Dictionary<string, List<BaseStat.Modifier>> modifiers) {
		if (modifiers == null) {
			return;
		}
		foreach (string name in modifiers.Keys) {
			BaseStat stat = GetStat(name);
			if (stat != null) {
				for (var i = 0; i < modifiers[name].Count; i++) {
					BaseStat.Modifier modifier = modifiers[name][i];
					stat.RemoveModifier(modifier.id);
					DebugLog.Info("[StatsManager] Removed {0} modifier {1} for property {2} = {3}", stat.Name, modifier.id, modifier.property, modifier.value);
				}
			}
		}
	}

	public bool IsFullResource(StatDataModel.EnumStatsType statType) {
		var stat = GetStat(statType);
		if (stat != null) {
			return stat.Value >= stat.Max;
		}
		
		return false;
	}

	public void AddResource(StatDataModel.EnumStatsType statType, float amount, float multiplier = 1f) {
		var stat = GetStat(statType);
		if (stat != null) {
			stat.Consume(amount, multiplier);
		}
	}

	public float GetPercentResource(StatDataModel.EnumStatsType statType) {
		var stat = GetStat(statType);
		if (stat != null) {
			return stat.Value / stat.Max;
		}
		
		return 0f;
	}

	public float GetCurrentResource(StatDataModel.EnumStatsType statType) {
		var stat = GetStat(statType);
		if (stat != null) {
			return stat.Value;
		}
		
		return 0f;
	}

	public float GetMaxResourceStorage(StatDataModel.EnumStatsType statType) {
		var stat = GetStat(statType);
		if (stat != null) {
			return stat.Max;
		}
		
		return 0f;
	}

	public void SetResource(StatDataModel.EnumStatsType statType, float amount) {
		var stat = GetStat(statType);
		if (stat != null) {
			// Zeroing first means the final value is whatever Consume makes of the amount starting
			// from zero, not an addition to the old value.
			stat.Value = 0;
			stat.Consume(amount);
		}
	}

	public void Initialize()
	{
		
	}

	public void PostInitialize ()
	{

	}

	public bool Ready()
	{
		return ready;
	}

	
    public void InitializeStats()
    {
		for (var i = 0; i < readyData.Count; i++)
		{
			var stat = readyData[i];
			// Stats already flagged Initialized are neither added here nor removed below, so they
			// stay in readyData.
			if (!stat.Initialized)
			{
				initializedData.Add(stat);
				stat.Initialize();
			}
			
		}
        
		// Removal runs in a second pass so that readyData is not changed while the first loop
		// indexes it.
		for (var i = 0; i < initializedData.Count; i++)
		{
			var stat = initializedData[i];
			if (readyData.Contains(stat))
			{
				readyData.Remove(stat);
			}
		}
    }

    public bool ReadyCurrentStats()
    {
        return isReadyCurrentStats;
	}

    public override void OnApplicationPause(bool paused)
    {
		if (paused)
		{
			this.SaveStats ();

		}
		else
		{
			this.RestoreStats();

		}

        base.OnApplicationPause(paused);
    }

	public override void OnApplicationQuit()
	{
		this.SaveStats ();

		base.OnApplicationQuit ();
	}
}
