using System;
using System.Collections.Generic;
using System.Globalization;
using PlayFab;
using UnityEngine;
using Utils;

/// <summary>
/// The player's saved values (user data, as strings) and statistics. A value written this session
/// wins over PlayFabManager's copy from the server. Changes are sent on Save, at most
/// AutoSaveInterval seconds after a change, and at once while paused or quitting.
/// </summary>
public class UserDataManager : MonoBehaviourSingleton<UserDataManager>
{
	private const float AutoSaveInterval = 30f;

	private Dictionary<string, string> values = new Dictionary<string, string>();
	private Dictionary<string, int> statistics = new Dictionary<string, int>();
	private HashSet<string> unsavedValues = new HashSet<string>();
	private HashSet<string> unsavedStatistics = new HashSet<string>();
	private float lastSaveTime;
	private bool suspended;

	private bool ServerDataLoaded
	{
		get { return PlayFabClientAPI.IsClientLoggedIn() && !string.IsNullOrEmpty(PlayFabManager.Instance.PlayFabID); }
	}

	public void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	public void LateUpdate()
	{
		if ((unsavedValues.Count > 0 || unsavedStatistics.Count > 0) && Time.time - lastSaveTime >= AutoSaveInterval)
		{
			Save();
		}
	}

	public void OnApplicationPause(bool paused)
	{
		suspended = paused;
		if (paused)
		{
			Suspend();
		}
		else
		{
			Timers.StartSession();
		}
	}

	public void OnApplicationQuit()
	{
		suspended = true;
		Suspend();
	}

	public T GetUserData<T>(string key, T defaultValue = default(T))
	{
		string value;
		if (!TryGetValue(key, out value))
		{
			return defaultValue;
		}

		try
		{
			return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
		}
		catch (FormatException)
		{
			DebugLog.Error("[UserDataManager] {0} = '{1}' is not a {2}", key, value, typeof(T).Name);
			return defaultValue;
		}
	}

	public void SetUserData<T>(string key, T value)
	{
		values[key] = Convert.ToString(value, CultureInfo.InvariantCulture);
		unsavedValues.Add(key);
		if (suspended)
		{
			Save();
		}
	}

	public bool HasUserData(string key)
	{
		string value;
		return TryGetValue(key, out value);
	}

	public int GetStatistic(string key, int defaultValue = 0)
	{
		int value;
		if (statistics.TryGetValue(key, out value))
		{
			return value;
		}

		if (FromServer(() => PlayFabManager.Instance.UserStatisticsData).TryGetValue(key, out value))
		{
			return value;
		}
		return defaultValue;
	}

	public void SetStatistic(string key, int value)
	{
		statistics[key] = value;
		unsavedStatistics.Add(key);
		if (suspended)
		{
			Save();
		}
	}

	/// <summary>
	/// Sends the values and statistics changed since the last save.
	/// </summary>
	public void Save()
	{
		Send(unsavedValues, unsavedStatistics);
	}

	/// <summary>
	/// Sends every value and statistic written this session. Used after a cloud script replaced
	/// PlayFabManager's copy of the user data: PlayFabManager sends only what differs from it.
	/// </summary>
	public void SyncToServer()
	{
		Send(values.Keys, statistics.Keys);
	}

	/// <summary>
	/// A new account starts from nothing: what this device wrote for an earlier account is dropped.
	/// </summary>
	public void SetNewAccount()
	{
		values.Clear();
		statistics.Clear();
		unsavedValues.Clear();
		unsavedStatistics.Clear();
		DebugLog.Info("[UserDataManager] new account, local data cleared");
	}

	private bool TryGetValue(string key, out string value)
	{
		if (values.TryGetValue(key, out value))
		{
			return true;
		}
		return FromServer(() => PlayFabManager.Instance.UserData).TryGetValue(key, out value);
	}

	/// <summary>
	/// PlayFabManager's copy of the server data; empty until the login reply has been processed.
	/// </summary>
	private Dictionary<string, TValue> FromServer<TValue>(Func<Dictionary<string, TValue>> read)
	{
		if (ServerDataLoaded)
		{
			try
			{
				return read();
			}
			catch (ArgumentNullException)
			{
				DebugLog.Warning("[UserDataManager] no server data yet");
			}
		}
		return new Dictionary<string, TValue>();
	}

	private void Send(IEnumerable<string> valueKeys, IEnumerable<string> statisticKeys)
	{
		lastSaveTime = Time.time;
		if (!ServerDataLoaded)
		{
			return;
		}

		Dictionary<string, string> data = new Dictionary<string, string>();
		foreach (string key in valueKeys)
		{
			data[key] = values[key];
		}
		Dictionary<string, int> stats = new Dictionary<string, int>();
		foreach (string key in statisticKeys)
		{
			stats[key] = statistics[key];
		}
		unsavedValues.Clear();
		unsavedStatistics.Clear();

		if (data.Count > 0)
		{
			PlayFabManager.Instance.SaveUserData(data);
		}
		if (stats.Count > 0)
		{
			PlayFabManager.Instance.SaveStatistics(stats);
		}
		DebugLog.Info("[UserDataManager] saving {0} values and {1} statistics", data.Count, stats.Count);
	}

	private void Suspend()
	{
		Timers.SaveSuspendTime();
		Timers.StopSession();
		Save();
	}
}
