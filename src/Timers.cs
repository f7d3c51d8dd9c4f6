/*
 * Measures elapsed real time for suspend, food and rest events by storing UTC timestamps as
 * strings in PlayerPrefs, so the marks survive restarts. Alone time and the session start live
 * only in memory, in local time. Each elapsed getter returns the seconds since its saved mark, or
 * 0 when no mark is stored. StopSession folds the current session into the TimePlayed statistic
 * kept by UserDataManager.
 */
using UnityEngine;
using System;
using Utils;

public static class Timers
{
	public static DateTime _lastAloneDate = DateTime.Now;
	public static DateTime _lastStartTime = DateTime.Now;

	public static double ElapsedSuspendTime {
		get {
            if (PlayerPrefs.HasKey("SuspendTime"))
            {
                DateTime now = DateTime.UtcNow;
                string lastDateString = PlayerPrefs.GetString("SuspendTime");
                // The value is written with DateTime.ToString and read back with DateTime.Parse,
                // both in the current culture's format, and is then subtracted from UtcNow.
                DateTime lastPlayedDate = DateTime.Parse(lastDateString);

                return now.Subtract(lastPlayedDate).TotalSeconds;   
            }

            return 0;
		}
		
	}

	public static void SaveSuspendTime()
	{
		DebugLog.Info("[Timers] Saving SuspendTime: {0}", DateTime.UtcNow);
        PlayerPrefs.SetString("SuspendTime", DateTime.UtcNow.ToString());
        PlayerPrefs.Save();
    }

	public static void ResetElapsedSuspendTime()
	{
		// Deleting the key makes ElapsedSuspendTime return 0 until the next save. The food and
		// rest resets differ: they store the current time instead.
		PlayerPrefs.DeleteKey("SuspendTime");
	}

	public static double ElapsedFoodTime {
		get {
			
			if (PlayerPrefs.HasKey("LastFoodTime"))
			{
				DateTime now = DateTime.UtcNow;
				string lastDateString = PlayerPrefs.GetString("LastFoodTime");
				DateTime lastPlayedDate = DateTime.Parse(lastDateString);
				
				return now.Subtract(lastPlayedDate).TotalSeconds;   
			}
			
			return 0;
		}
		
	}

	public static void SaveFoodTime()
	{
		DebugLog.Info("[Timers] Saving LastFoodTime: {0}", DateTime.UtcNow);
		PlayerPrefs.SetString("LastFoodTime", DateTime.UtcNow.ToString());
		PlayerPrefs.Save();
	}

	public static void ResetFoodTime()
	{
		PlayerPrefs.SetString("LastFoodTime", DateTime.UtcNow.ToString());
		PlayerPrefs.Save();
	}

	public static double ElapsedAloneTime {
		get {
			return (DateTime.Now - _lastAloneDate).TotalSeconds;
		}
	}

	public static void ResetAloneTime()
	{
		_lastAloneDate = DateTime.Now;
	}

	public static double ElapsedRestTime {
		get {
			
			if (PlayerPrefs.HasKey("LastRestTime"))
			{
				DateTime now = DateTime.UtcNow;
				string lastDateString = PlayerPrefs.GetString("LastRestTime");
				DateTime lastPlayedDate = DateTime.Parse(lastDateString);
				
				return now.Subtract(lastPlayedDate).TotalSeconds;   
			}
			
			return 0;
		}
		
	}

	public static void SaveRestTime()
	{
		DebugLog.Info("[Timers] Saving LastRestTime: {0}", DateTime.UtcNow);
		PlayerPrefs.SetString("LastRestTime", DateTime.UtcNow.ToString());
		PlayerPrefs.Save();
	}

	public static void ResetRestTime()
	{
		PlayerPrefs.SetString("LastRestTime", DateTime.UtcNow.ToString());
		PlayerPrefs.Save();
	}

	public static void StartSession()
	{
		_lastStartTime = DateTime.Now;
		DebugLog.Info("[Timers] Starting Session");
	}

	public static void StopSession()
	{
		// Truncated to whole seconds, so a 90.7 s session adds 90. Restarting the clock below
		// keeps a second call from counting the same time twice.
		int sessionLength = (int)(DateTime.Now - _lastStartTime).TotalSeconds;
		MonoBehaviourSingleton<UserDataManager>.Instance.SetStatistic("TimePlayed", Timers.TimePlayed + sessionLength);
		_lastStartTime = DateTime.Now;
		DebugLog.Info("[Timers] Stopping Session - Session Length {0}s", sessionLength);
	}

	public static int TimePlayed {
		get {
			return MonoBehaviourSingleton<UserDataManager>.Instance.GetStatistic("TimePlayed");
		}
	}

	public static float DeltaTime {
		get {
			return Time.deltaTime;
		}

	}

}
