/*
 * Bridges the game to Google Fit through the current Android activity and turns daily steps or
 * workout minutes into a one-time fat bonus. Awake registers with GameEngine and gets the
 * activity; Initialize authenticates when Fit is available and already authorized. Native calls
 * pass this object's name; replies come back as single-string calls to DidAuthenticate,
 * StepsForYesterday and MinutesForYesterday. Once authorized, a coroutine polls every 60 s, rolls
 * a one-day window stored in PlayerPrefs, requests data and shows the bonus popup when a daily
 * limit is reached. "AppliedBonus" marks the window's bonus as used until the window rolls over.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Globalization;
using UnityEngine;
using Utils;
using UI;

public class HealthDataManager : MonoBehaviourSingleton<HealthDataManager>, ManagerInterface {

	#region Public Fields
	public bool HasValidData { get; private set; }
	public int NumberOfSteps { get; private set; }
	public int WorkoutMinutes { get; private set; }
	#endregion

	#region Private Fields in Inspector
	#endregion

	#region Private Fields
	private AndroidJavaObject _googleFitActivity;
	private Action<bool> _authenticateAction;
	private Coroutine _bonusWindow;
	#endregion

	#region Unity lifecycle
	public void Awake() {
		MonoBehaviourSingleton<GameEngine>.Instance.AddManager(this);

		DebugLog.Info("[HealthDataManager] Starting!");

		// Get the native activity that talks to Google Fit.
		var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		// Every Fit call below goes through this object, so Awake must run before them.
		_googleFitActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
	}

	public void Initialize() {

		if (IsHealthKitAvailable &&
		    IsAppAuthorized)
			Authenticate();

		DebugLog.Info("[HealthDataManager] Initializing!");
	}

	public void PostInitialize() {
	}

	public bool Ready() {
		return true;
	}
	#endregion

	#region Public functions
	public bool IsAppAuthorized {
		get {
			return _googleFitActivity.Call<bool>("googleFitAuthorized");
		}
	}

	public bool IsHealthKitAvailable {
		get {
			return _googleFitActivity.Call<bool>("googleFitAvailable");
		}
	}

	/// <summary>
	/// Gets the number of steps taken since the given date.
	/// </summary>
	/// <param name="date">UTC date of start.</param>
	public void GetNumberOfStepsSince(string date) {
		_googleFitActivity.Call("getNumberOfStepsSince", date, name);
	}

	/// <summary>
	/// Gets the number of minutes workout since the given date.
	/// </summary>
	/// <param name="date">UTC date of start.</param>
	public void GetWorkoutMinutesSince(string date) {
		_googleFitActivity.Call("getNumberOfMinutesSince", date, name);
	}

	/// <summary>
	/// Authenticate to read user data. Call as soon as app starts.
	/// </summary>
	/// <param name="authenticateAction">Authenticate action.</param>
	public void Authenticate(Action<bool> authenticateAction = null)
	{
		_authenticateAction = authenticateAction;
		DebugLog.Info("Authenticating HealthDataManager with delegate " + name);
		// The object's name is sent so the native side can address its reply to this GameObject.
		_googleFitActivity.Call("authenticate", name);
	}
	#endregion

	#region Private functions

	private void DidAuthenticate(string status)
	{
		DebugLog.Info("[HealthDataManager] Did authenticate: {0}", status);
		switch (status) {
		case "authorized":
			PlayerPrefs.SetString("HealthKitAuthorized", Convert.ToString(true));
			PlayerPrefs.Save();
			// Counts are reset and marked invalid until the native replies deliver fresh values.
			NumberOfSteps = 0;
			WorkoutMinutes = 0;
			HasValidData = false;
			UpdateHealthData();
			StartCoroutine("UpdateHealthData");
			break;
		case "unauthorized":
		case "unsuported":
			MonoBehaviourSingleton<GUIManager>.Instance.ShowError(false, MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$health.error." + status));
			break;
		}

		// make callback delegate if needed
		if (_authenticateAction != null)
			_authenticateAction(status.Equals("authorized"));

		MonoBehaviourSingleton<AnalyticsManager>.Instance.TrackHealthConnection("GoogleFit");
	}

	private IEnumerator UpdateHealthData()
	{
		WaitForSeconds wait = new WaitForSeconds(60);
		while (true) {

			DateTime lastDate = LastQueryDate;
			DateTime nowDate = DateTime.UtcNow;

			TimeSpan span = nowDate - lastDate;

			// one day elapsed since last bonus
			if (span.TotalDays >= 1) {
				LastQueryDate = nowDate;
				lastDate = nowDate;
				PlayerPrefs.DeleteKey("AppliedBonus");
			} else {
				// span.Hours is the hours part of the span, so 25 h elapsed would print 1, but
				// that case takes the branch above.
				DebugLog.Info("[HealthDataManager] only ({0} hours) elapsed since last bonus claim", span.Hours);
			}

			// Data is requested from one day before the window start. With a window starting at
			// 10:00 UTC on a Tuesday, the query starts at 10:00 on Monday, formatted as
			// "dd/MM/yyyy HH:mm:ss.fff" plus "Z".
			DateTime lastDay = lastDate.AddDays(-1);
			string lastDateString = lastDay.ToString("dd/MM/yyyy HH:mm:ss.fff", CultureInfo.InvariantCulture) + "Z";

			GetNumberOfStepsSince(lastDateString);
			GetWorkoutMinutesSince(lastDateString);
			CheckHealthBonusAvailable();

			yield return wait;
		}


	}

	private void CheckHealthBonusAvailable()
	{
		if (!PlayerPrefs.HasKey("AppliedBonus")) {
			SettingsGlobalsDataModel limits = MonoBehaviourSingleton<SettingsGlobalsManager>.Instance.GetHealthDataDailyLimits();
			// Either limit is enough. Steps at or above "Steps", or minutes at or above
			// "WorkoutMinutes", qualify.
			if (MonoBehaviourSingleton<HealthDataManager>.Instance.NumberOfSteps >= limits.GetProperty<int>("Steps") ||
			    MonoBehaviourSingleton<HealthDataManager>.Instance.WorkoutMinutes >= limits.GetProperty<int>("WorkoutMinutes")) {
				// A popup still waiting from an earlier poll is replaced, not joined by another.
				if (_bonusWindow != null)
					StopCoroutine(_bonusWindow);
				_bonusWindow = StartCoroutine("ShowHealthBonusAvailableWindow");
				SetNotificationValues();
			}
		}
	}

	private IEnumerator ShowHealthBonusAvailableWindow()
	{
		// The popup waits 5 s, then keeps waiting in 5 s steps while a gym activity runs or the
		// inventory is open.
		WaitForSeconds wait = new WaitForSeconds(5);
		yield return wait;

		while (GameStateManager.Instance.PlayerIsInGymActivity) {
			yield return wait;
		}

		while (MonoBehaviourSingleton<GUIManager>.Instance.IsInventoryShown()) {
			yield return wait;
		}

		// The bonus may have been applied during the wait, so the key is checked again.
		if (!PlayerPrefs.HasKey("AppliedBonus")) {
			MonoBehaviourSingleton<GUIManager>.Instance.PopupRealLifeExerciseViewController.ShowView();
		}
	}

	private void SetNotificationValues()
	{
		// Written only when the key is absent, and ApplyHealthBonuses deletes it. The value is a
		// local time one day ahead.
		if (!PlayerPrefs.HasKey("HasHealthkitReward")) {
			PlayerPrefs.SetInt("HasHealthkitReward", 1);
			DateTime rewardDate = DateTime.Now.AddDays(1);
			PlayerPrefs.SetString("HasHealthkitReward", rewardDate.ToString("yyyy/MM/dd HH:mm"));
			PlayerPrefs.Save();
		}
	}

	void StepsForYesterday(string steps) {
		// int.Parse throws if the reply is not a plain integer. A reply for either metric marks
		// the data valid.
		NumberOfSteps = int.Parse(steps);
		HasValidData = true;
		DebugLog.Info("[HealthDataManager] Got {0} steps for yesterday!", steps);
	}

	void MinutesForYesterday(string minutes) {
		WorkoutMinutes = int.Parse(minutes);
		HasValidData = true;
		DebugLog.Info("[HealthDataManager] Got {0} workout minutes for yesterday!", minutes);
	}

	/// <summary>
	/// Applies the health bonuses.
	/// </summary>
	/// <param name="weightLost">Weight lost.</param>
	public void ApplyHealthBonuses(float weightLost) {

		if (!PlayerPrefs.HasKey("AppliedBonus")) {
			// The bonus is negative fat. With a FatKiloPerPoint of 0.5 and 1 kg lost, FAT changes
			// by -2 points. It is applied once per window.
			float pointsPerKilo = 1/FitnessManager.FatKiloPerPoint;
			float points = - weightLost * pointsPerKilo;
			MonoBehaviourSingleton<StatsManager>.Instance.AddResource(StatDataModel.EnumStatsType.FAT, points);
			PlayerPrefs.SetString("AppliedBonus", Convert.ToString(true));
			PlayerPrefs.DeleteKey("HasHealthkitReward");
			PlayerPrefs.Save();
		}
	}


	/// <summary>
	/// Gets the time left strings.
	/// </summary>
	/// <returns>The time string for bonus.</returns>
	public string TimeStringForBonus() {

		DateTime lastDate = LastQueryDate;
		DateTime nowDate = DateTime.UtcNow;

		TimeSpan span = nowDate - lastDate;
		// The hours left of the day window, rounded up: at 2 h 30 m elapsed it shows "22 hours". In
		// the last hour it shows the minutes left.
		int hours = 24 - (int)span.TotalHours;

		if (hours > 1) {
			return string.Format("{0} {1}", hours, MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$time.hours.text"));
		} else {
			// Reached in the last hour, and also once more than 24 hours have passed. At 23 h 40 m
			// elapsed it shows 20 minutes.
			return string.Format("{0} {1}", 60 - span.Minutes, MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$time.minutes.text"));
		}


	}
	#endregion

	#region Private properties

	private DateTime LastQueryDate {
		get {
			// With no stored key, the result is one day ago, so the first poll starts a new window
			// at once. An empty stored value gives now, so no window rolls over.
			if (PlayerPrefs.HasKey("LastHealthQuerry")) {
				string date = PlayerPrefs.GetString("LastHealthQuerry");

				if (string.IsNullOrEmpty(date)) {
					return DateTime.UtcNow;
				} else {
					return Convert.ToDateTime(date);
				}
			} else {
				return DateTime.UtcNow.AddDays(-1);
			}
		}

		set {
			// The date is written with Convert.ToString and read back with Convert.ToDateTime.
			// Both use the current culture's format.
			PlayerPrefs.SetString("LastHealthQuerry", Convert.ToString(value));
			PlayerPrefs.Save();
		}
	}
	#endregion
}
