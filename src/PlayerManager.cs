/*
 * Keeps the player's settings, level and exercise totals, reading and writing them through
 * UserDataManager user data and statistics, PlayFab read-only data, and a list of level records
 * loaded by the data-manager base class. Awake registers the manager with GameEngine and
 * subscribes to exercise and weight events. Each exercise event adds its quantity to a running
 * total and offers the same quantity to a per-exercise record, and both report to SocialManager
 * leaderboards. Initialize rebuilds stats in a fixed order: reset, level modifiers, sleep
 * modifiers if sleeping, then restore. AddReward routes each incentive type to its handler, and
 * coin rewards go through a PlayFab cloud script with a retry prompt on error.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UI;
using PlayFab;
using PlayFab.ClientModels;
using Utils;

public class PlayerManager : DataManagerSingleton<PlayerManager, PlayerLevelDataModel>, ManagerInterface
	{
		/// <summary>
		/// Stays false until SetData has run; Ready() returns it so the engine can tell when the
		/// level records are loaded.
		/// </summary>
		private bool _ready;
		private bool _isActivityPerfect;

		public bool IsActivityPerfect
		{
			get { return _isActivityPerfect; }
			set { _isActivityPerfect = value; }
		}
		
		/// <summary>
		/// Stored under "language" and defaults to LocalizationManager.en_GB; the private setter is
		/// only reached through SaveLanguage.
		/// </summary>
		public string Language {
			get {
				return MonoBehaviourSingleton<UserDataManager>.Instance.GetUserData<string>("language", LocalizationManager.en_GB);
			}
			private set {
				MonoBehaviourSingleton<UserDataManager>.Instance.SetUserData<string>("language", value);
			}
		}

		/// <summary>
		/// Defaults to true when nothing is stored. The setter is private, so changes go through
		/// ActiveAudio, which also raises AudioState.
		/// </summary>
		public bool AudioEnabled {
			get {
				return MonoBehaviourSingleton<UserDataManager>.Instance.GetUserData<bool>("AudioEnabled", true);
			}
			private set {
				MonoBehaviourSingleton<UserDataManager>.Instance.SetUserData<bool>("AudioEnabled", value);
			}
		}
		
		/// <summary>
		/// Defaults to true; written only through ActiveMusic, which also raises MusicState.
		/// </summary>
		public bool MusicEnabled {
			get {
				return MonoBehaviourSingleton<UserDataManager>.Instance.GetUserData<bool>("MusicEnabled", true);
			}
			private set {
				MonoBehaviourSingleton<UserDataManager>.Instance.SetUserData<bool>("MusicEnabled", value);
			}
		}
		
		/// <summary>
		/// Written only by SetPlayerSleeping, which also saves or resets the rest timer.
		/// </summary>
		public bool IsSleeping {
			get {
				return MonoBehaviourSingleton<UserDataManager>.Instance.GetUserData<bool>("IsSleeping", false);
			}
			private set {
				MonoBehaviourSingleton<UserDataManager>.Instance.SetUserData<bool>("IsSleeping", value);
			}
		}

		/// <summary>
		/// With no stored choice, the value follows the current region's measurement system, and it
		/// falls back to false (imperial) when no region is available.
		/// </summary>
		public bool IsMetricSystem {
			get {
				RegionInfo regionInfo = RegionInfo.CurrentRegion;
				return MonoBehaviourSingleton<UserDataManager>.Instance.GetUserData("IsMetricSystem", regionInfo != null && regionInfo.IsMetric);
			}
			private set {
				MonoBehaviourSingleton<UserDataManager>.Instance.SetUserData<bool>("IsMetricSystem", value);
			}
		}

		/// <summary>
		/// Whole days since FirstSessionDate. With no stored date the start is today's UTC
		/// midnight, so the result is 0 that day. Example: a first session 3 days 10 hours ago
		/// gives TotalDays 3.42, floored to 3.
		/// </summary>
		public int DaysPlayed {
			get {
				DateTime firstSessionDate = DateTime.UtcNow.Date;
				if (MonoBehaviourSingleton<PlayFabManager>.Instance.HasReadOnlyData("FirstSessionDate")) {
					string dateStr = MonoBehaviourSingleton<PlayFabManager>.Instance.GetReadOnlyData<string>("FirstSessionDate");
					firstSessionDate = DateTime.Parse(dateStr);
				}

				TimeSpan playedDaysSpan = DateTime.UtcNow - firstSessionDate;
				return Mathf.FloorToInt((float)playedDaysSpan.TotalDays);
			}
		}

		/// <summary>
		/// True once a full day has passed since LastYogaSessionDate. A missing key defaults to
		/// exactly one day ago, which gives true. A failed TryParse sets the date to
		/// DateTime.MinValue, so the span is huge and the result is also true.
		/// </summary>
		public bool CanPlayYoga {
			get {
				DateTime lastSessionDate = DateTime.UtcNow.AddDays(-1);
				if (MonoBehaviourSingleton<PlayFabManager>.Instance.HasReadOnlyData("LastYogaSessionDate")) {
					string dateStr = MonoBehaviourSingleton<PlayFabManager>.Instance.GetReadOnlyData<string>("LastYogaSessionDate");
					if (!DateTime.TryParse(dateStr, out lastSessionDate)) {
						DebugLog.Warning("[PlayerManager] LastYogaSessionDate is invalid!");
					}
				}

				TimeSpan daysPassedSpan = DateTime.UtcNow - lastSessionDate;
				return daysPassedSpan.TotalDays >= 1;
			}
		}

		/// <summary>
		/// Read from the "PlayerLevel" statistic with 1 as the default; the value is cast between
		/// int and uint on each read and write.
		/// </summary>
		public uint Level {
			get {
				return (uint)MonoBehaviourSingleton<UserDataManager>.Instance.GetStatistic("PlayerLevel", 1);
			}
			private set {
				MonoBehaviourSingleton<UserDataManager>.Instance.SetStatistic("PlayerLevel", (int)value);
			}
		}
		
		/// <summary>
		/// Running total of skips. Every write also sends the new total to the leaderboard.
		/// </summary>
		public int CurrentRopeSkipped {
			get {
				return MonoBehaviourSingleton<UserDataManager>.Instance.GetStatistic("RopeSkipped");
			}
			private set {
				MonoBehaviourSingleton<UserDataManager>.Instance.SetStatistic("RopeSkipped", value);
				MonoBehaviourSingleton<SocialManager>.Instance.ReportLeaderboardProgress("com.fitthefat2.ropesskipped", value);
			}
		}

		/// <summary>
		/// The setter only stores and reports a value greater than the stored record; lower or
		/// equal values are ignored. The other three record properties follow the same rule.
		/// </summary>
		public int JumpRopeRecord {
			get { return MonoBehaviourSingleton<UserDataManager>.Instance.GetStatistic("JumpRopeRecord"); }
			private set { 
				if (value > JumpRopeRecord) {
					MonoBehaviourSingleton<UserDataManager>.Instance.SetStatistic("JumpRopeRecord", value);
					MonoBehaviourSingleton<SocialManager>.Instance.ReportLeaderboardProgress("com.fitthefat2.jumproperecord", value);
				}
			}
		}

		public int CurrentPunchesThrown {
			get {
				return MonoBehaviourSingleton<UserDataManager>.Instance.GetStatistic("PunchesThrown");
			}
			private set {
				MonoBehaviourSingleton<UserDataManager>.Instance.SetStatistic("PunchesThrown", value);
				MonoBehaviourSingleton<SocialManager>.Instance.ReportLeaderboardProgress("com.fitthefat2.punchesthrown", value);
			}
		}

		public int BoxingRecord {
			get { return MonoBehaviourSingleton<UserDataManager>.Instance.GetStatistic("BoxingRecord"); }
			private set { 
				if (value > BoxingRecord) {
					MonoBehaviourSingleton<UserDataManager>.Instance.SetStatistic("BoxingRecord", value);
					MonoBehaviourSingleton<SocialManager>.Instance.ReportLeaderboardProgress("com.fitthefat2.boxingrecord", value);
				}
			}
		}
		
		/// <summary>
		/// Total distance in whole meters, stored as "RunDistance"; AdaptedCurrentDistanceWalked
		/// converts it for display.
		/// </summary>
		public int CurrentMetersWalked {
			get {
				return MonoBehaviourSingleton<UserDataManager>.Instance.GetStatistic("RunDistance");
			}
			private set {
				MonoBehaviourSingleton<UserDataManager>.Instance.SetStatistic("RunDistance", value);
				MonoBehaviourSingleton<SocialManager>.Instance.ReportLeaderboardProgress("com.fitthefat2.randistance", value);
			}
		}

		public int TreadmillRecord {
			get { return MonoBehaviourSingleton<UserDataManager>.Instance.GetStatistic("TreadmillRecord"); }
			private set { 
				if (value > TreadmillRecord) {
					MonoBehaviourSingleton<UserDataManager>.Instance.SetStatistic("TreadmillRecord", value);
					MonoBehaviourSingleton<SocialManager>.Instance.ReportLeaderboardProgress("com.fitthefat2.treadmillrecord", value);
				}
			}
		}

		public int CurrentDumbbelsRepMade {
			get {
				return MonoBehaviourSingleton<UserDataManager>.Instance.GetStatistic("DumbbelsRepMade");
			}
			private set {
				MonoBehaviourSingleton<UserDataManager>.Instance.SetStatistic("DumbbelsRepMade", value);
				MonoBehaviourSingleton<SocialManager>.Instance.ReportLeaderboardProgress("com.fitthefat2.dumbbellreps", value);
			}
		}

		public int DumbbellsRecord {
			get { return MonoBehaviourSingleton<UserDataManager>.Instance.GetStatistic("DumbbellsRecord"); }
			private set { 
				if (value > DumbbellsRecord) {
					MonoBehaviourSingleton<UserDataManager>.Instance.SetStatistic("DumbbellsRecord", value);
					MonoBehaviourSingleton<SocialManager>.Instance.ReportLeaderboardProgress("com.fitthefat2.dumbbellsrecord", value);
				}
			}
		}

		/// <summary>
		/// Unlike the other settings, this setter is public.
		/// </summary>
		public float XpPercent {
			get { return MonoBehaviourSingleton<UserDataManager>.Instance.GetUserData<float>("XpPercent"); }
			set { MonoBehaviourSingleton<UserDataManager>.Instance.SetUserData<float>("XpPercent", value); }
		}

		/// <summary>
		/// Returns meters in metric mode and miles otherwise. Example: 5000 m × 0.000621371 ≈ 3.107
		/// miles.
		/// </summary>
		public float AdaptedCurrentDistanceWalked {
			get {
				float meters = CurrentMetersWalked;
				// check if system is imperial or metric
				if (!IsMetricSystem) {
					// convert to miles
					meters *= 0.000621371f;
				}

				return meters;
			}
		}

		/// <summary>
		/// Adds itself to GameEngine's managers before base.Awake runs, then subscribes the five
		/// event handlers further down.
		/// </summary>
		public override void Awake() {
			MonoBehaviourSingleton<GameEngine>.Instance.AddManager(this);

			base.Awake();

			MonoBehaviourSingleton<GameEngine>.Instance.EventManager.AddListener<GameEvents.BoxingPunchUpdate>(OnBoxingPunchUpdateEvent);
			MonoBehaviourSingleton<GameEngine>.Instance.EventManager.AddListener<GameEvents.DistanceWalked>(OnDistanceWalkedEvent);
			MonoBehaviourSingleton<GameEngine>.Instance.EventManager.AddListener<GameEvents.RopeSkipped>(OnRopeSkippedEvent);
			MonoBehaviourSingleton<GameEngine>.Instance.EventManager.AddListener<GameEvents.DumbbelsRepMade>(OnDumbbelsRepMadeEvent);
			MonoBehaviourSingleton<GameEngine>.Instance.EventManager.AddListener<GameEvents.WeightUpdateEvent>(OnWeightUpdateEvent);
		}

		public void Update() {
		}
		/// <summary>
		/// Order matters: stats are initialized, the current level's modifiers and any sleep
		/// modifiers are added, and only then are stats restored. If no record matches Level, no
		/// level modifiers are added. While sleeping, the suspend time elapsed since the last
		/// session is raised as a SleepTimeUpdate before the restore.
		/// </summary>
		public void Initialize() {

			MonoBehaviourSingleton<StatsManager>.Instance.InitializeStats();

			PlayerLevelDataModel levelData = GetLevelData(Level);
			if (levelData != null) {
				MonoBehaviourSingleton<StatsManager>.Instance.AddModifiers(levelData.Modifiers);
			}
			
			if (IsSleeping) {
				// Get the Activity Data and apply Activity Modifier
				ActivityDataModel activityData = MonoBehaviourSingleton<ActivityManager>.Instance.GetActivity("com.fitthefat2.activity_sleep");
				MonoBehaviourSingleton<StatsManager>.Instance.AddModifiers(activityData.CurrentProp.Modifiers);
				MonoBehaviourSingleton<GameEngine>.Instance.EventManager.Raise<GameEvents.SleepTimeUpdate>(new GameEvents.SleepTimeUpdate {
					DeltaTime = Convert.ToSingle(Timers.ElapsedSuspendTime),
				});
			}

			MonoBehaviourSingleton<StatsManager>.Instance.RestoreStats();
		}

		public void PostInitialize() {
		}

		public bool Ready() {
			return _ready;
		}
		
		/// <summary>
		/// Lets the base class handle the data first, then marks the manager ready.
		/// </summary>
		public override void SetData(string data) {
			base.SetData(data);
			_ready = true;
		}

		#region player level
		
		/// <summary>
		/// Number of loaded level records.
		/// </summary>
		public int MaxLevels { get { return itemList.Count; } }

		/// <summary>
		/// Raises the level statistic by one, announces the new value in a ResourcesEvent, and
		/// saves settings so the change is persisted.
		/// </summary>
		public void IncrementLevel() {
			Level++;

			GameEvents.ResourcesEvent resourcesEvent = new GameEvents.ResourcesEvent {
				ResourceType = Resource.ResourceType.LEVEL,
				CurrentValue = Level,
				Source = "PlayerManager.IncrementLevel"
			};
			MonoBehaviourSingleton<GameEngine>.Instance.EventManager.Raise<GameEvents.ResourcesEvent>(resourcesEvent);

			MonoBehaviourSingleton<GameEngine>.Instance.SaveSettings();

			DebugLog.Info("[PlayerManager] increase player level to {0}!", Level);
		}

		/// <summary>
		/// Returns the first record whose Level matches, or null when none does.
		/// </summary>
		public PlayerLevelDataModel GetLevelData(uint playerLevel) {
			return itemList.Find(level => level.Level == playerLevel);
		}

		/// <summary>
		/// Returns the XP needed within this level alone, as a difference of cumulative XP values.
		/// Example: level 3 at 300 XP and level 2 at 120 XP gives 180, while level 1 returns its
		/// own XP.
		/// </summary>
		public int GetPercentXPLevelData(int playerLevel) {
			int xpNeeded = 0;

			PlayerLevelDataModel loadedLevel = itemList.Find(l => l.Level == playerLevel);

			if (playerLevel > 1) {
				PlayerLevelDataModel previousLoadedLevel = itemList.Find(l => l.Level == playerLevel - 1);
				xpNeeded = loadedLevel.XP - previousLoadedLevel.XP;
			} else {
				xpNeeded = loadedLevel.XP;
			}

			return xpNeeded;
		}

		/// <summary>
		/// Reward from the matching level record.
		/// </summary>
		public uint GetCoinsReward(uint playerLevel)
		{
			PlayerLevelDataModel playerLevelDataModel = itemList.Find(l => l.Level == playerLevel);
			return playerLevelDataModel.CoinsReward;
		}
		#endregion

		#region toggle settings
		/// <summary>
		/// Stores the choice, then raises MusicState so listeners can react.
		/// </summary>
		public void ActiveMusic(bool active) {
			MusicEnabled = active;
			MonoBehaviourSingleton<GameEngine>.Instance.EventManager.Raise<GameEvents.MusicState>(new GameEvents.MusicState { 
				Enabled = active 
			});
		}
		
		public void ActiveAudio(bool active) {
			AudioEnabled = active;
			MonoBehaviourSingleton<GameEngine>.Instance.EventManager.Raise<GameEvents.AudioState>(new GameEvents.AudioState { 
				Enabled = active 
			});
		}

		/// <summary>
		/// The event carries no data; the new choice can be read through IsMetricSystem.
		/// </summary>
		public void SaveMetricSystem(bool active) {
			IsMetricSystem = active;
			MonoBehaviourSingleton<GameEngine>.Instance.EventManager.Raise<GameEvents.MetricSystemChanged>(new GameEvents.MetricSystemChanged { });
		}	
		
		public void SaveLanguage(string language) {
			Language = language;
		}
		
		/// <summary>
		/// Acts only on an actual change, so repeated calls with the same value neither save nor
		/// reset the rest time again. Going to sleep saves the rest time and waking resets it.
		/// </summary>
		public void SetPlayerSleeping(bool active) {
			if (IsSleeping != active) {
				IsSleeping = active;
				
				if (IsSleeping)
					Timers.SaveRestTime();
				else
					Timers.ResetRestTime();
			}
		}
		#endregion

		#region Incentive
		/// <summary>
		/// Started by name from the error dialog's retry button. It waits half a second, then calls
		/// AddReward again with the same arguments but no onFinished.
		/// </summary>
		private IEnumerator AddRewardDelay(RewardArgs args) {
			yield return new WaitForSeconds(0.5f);
			AddReward(args.incentiveType, args.amount, args.showEnjoyPopup);
			yield return null;
		}

		/// <summary>
		/// Bundles the three AddReward arguments, because StartCoroutine by name passes only one
		/// object.
		/// </summary>
		private class RewardArgs {
			public IncentivesDataModel.EnumIncentiveType incentiveType;
			public int amount;
			public bool showEnjoyPopup;

			public RewardArgs(IncentivesDataModel.EnumIncentiveType incentiveType, int amount, bool showEnjoyPopup) {
				this.incentiveType = incentiveType;
				this.amount = amount;
				this.showEnjoyPopup = showEnjoyPopup;
			}
		}

		/// <summary>
		/// COINS and LEVELUP both play the coin particle animation, and its completion callback
		/// sends the "onCompleteIncentive" cloud script pinned to the revision VersionManager gives
		/// for the current bundle version. Of all the branches, only these two call onFinished. The
		/// FX sound plays for every type, the default included.
		/// </summary>
		public void AddReward(IncentivesDataModel.EnumIncentiveType incentiveType, int amount, bool showEnjoyPopup, System.Action onFinished = null) {
			switch (incentiveType) {
			case IncentivesDataModel.EnumIncentiveType.COINS:
			case IncentivesDataModel.EnumIncentiveType.LEVELUP:
				{
					MonoBehaviourSingleton<GUIManager>.Instance.CollectParticlesFromPlayer(Resource.ResourceType.COINS, amount, delegate {
						var request = new ExecuteCloudScriptRequest {
							FunctionName = "onCompleteIncentive",
							FunctionParameter = new { amount = amount, reason = "Add Reward" },
							GeneratePlayStreamEvent = true,
							RevisionSelection = CloudScriptRevisionOption.Specific,
							SpecificRevision = MonoBehaviourSingleton<VersionManager>.Instance.GetData(CurrentBundleVersion.version).CloudScript
						};
	
						// On success the function result goes to PlayFabManager. Then either the
						// enjoy alert is shown or the incentive values are reset directly.
						PlayFabClientAPI.ExecuteCloudScript(request, result => {
							Utils.DebugLog.Info("[PlayerManager] Incentive Reward {0}", PlayFabManager.PrintLog(result.Logs));
							MonoBehaviourSingleton<PlayFabManager>.Instance.ProcessCloudScriptResult(result.FunctionResult);
							if (showEnjoyPopup) {
								MonoBehaviourSingleton<GUIManager>.Instance.ShowAlert(false, MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$reward.enjoy.text"));
							}
							else {
							  	// Should reset this here cause we aren't showing the congrats popup that does the reset after it closes
								MonoBehaviourSingleton<IncentivesManager>.Instance.ResetIncentiveValues();
							}

						}, error => {
							string errorMsg = MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$save.connection.error.text");
							string okMsg = MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$error.retry.text");

							// The retry button restarts the reward through AddRewardDelay, and the
							// incentive values are reset right away.
							MonoBehaviourSingleton<GUIManager>.Instance.ShowError(false, errorMsg, null, okMsg, () => StartCoroutine("AddRewardDelay", new RewardArgs(incentiveType, amount, showEnjoyPopup)));

							// Reset on error to prevent player to get extra coins !! IMPORTANT !!
							MonoBehaviourSingleton<IncentivesManager>.Instance.ResetIncentiveValues();
						});
						
						// Runs as soon as the request has been sent, before any success or error
						// response arrives.
						if (null != onFinished) {
							onFinished();
						}
					});
	
					break;
				}
			// Adds the amount to the food stat and plays the HUD collect effect; the stamina
			// branch does the same for stamina.
			case IncentivesDataModel.EnumIncentiveType.FOOD:
				MonoBehaviourSingleton<StatsManager>.Instance.AddResource(StatDataModel.EnumStatsType.FOOD, amount, 1);
				MonoBehaviourSingleton<GUIManager>.Instance.HUDStatsBarsViewController.CollectEffect(Resource.ResourceType.FOOD, 1);
				break;
			case IncentivesDataModel.EnumIncentiveType.STAMINA:
				MonoBehaviourSingleton<StatsManager>.Instance.AddResource(StatDataModel.EnumStatsType.STAMINA, amount, 1);
				MonoBehaviourSingleton<GUIManager>.Instance.HUDStatsBarsViewController.CollectEffect(Resource.ResourceType.STAMINA, 1);
				break;
			// For the two power-up incentives, the amount is passed to PowerupItemsManager as the
			// effect value.
			case IncentivesDataModel.EnumIncentiveType.NO_WEIGHT_GAIN:
				MonoBehaviourSingleton<PowerupItemsManager>.Instance.AppyEffect(PowerupDataModel.EnumPowerupType.NoWeightGain, amount);
				break;
			case IncentivesDataModel.EnumIncentiveType.DOUBLE_WEIGHT_LOSS:
				MonoBehaviourSingleton<PowerupItemsManager>.Instance.AppyEffect(PowerupDataModel.EnumPowerupType.DoubleWeightLoss, amount);
				break;
			// Ignores amount. It stops any reaction in progress, builds the yoga activity's game
			// state type with the activity data as its constructor argument, and switches to that
			// state.
			case IncentivesDataModel.EnumIncentiveType.YOGA:
				if (MonoBehaviourSingleton<Player>.Instance.IsPlayingReaction()) {
					MonoBehaviourSingleton<Player>.Instance.StopCurrentReaction();
				}

				// Start Yoga Session
				ActivityDataModel activityData = MonoBehaviourSingleton<ActivityManager>.Instance.GetActivity("com.fitthefat2.activity_yoga");
				GameStateManager.GameState state = Activator.CreateInstance(activityData.GameStateClassType, activityData) as GameStateManager.GameState;
				MonoBehaviourSingleton<GameStateManager>.Instance.ChangeGameState(state);
				break;
			default:
				break;
			}

			MonoBehaviourSingleton<SoundManager>.Instance.PlayFX("FX/Perfect");
		}
		#endregion

		#region Events
		/// <summary>
		/// The session quantity is added to the lifetime total and also offered as a new record,
		/// which is kept only if it is higher.
		/// </summary>
		private void OnBoxingPunchUpdateEvent(GameEvents.BoxingPunchUpdate ev) {
			CurrentPunchesThrown += ev.Quantity;
			BoxingRecord = ev.Quantity;
		}
		
		/// <summary>
		/// Distance is rounded to whole meters for both the total and the record; for example, 12.6
		/// becomes 13.
		/// </summary>
		private void OnDistanceWalkedEvent(GameEvents.DistanceWalked ev) {
			CurrentMetersWalked += Mathf.RoundToInt(ev.Quantity);
			TreadmillRecord = Mathf.RoundToInt(ev.Quantity);
		}

		private void OnRopeSkippedEvent(GameEvents.RopeSkipped ev) {
			CurrentRopeSkipped += ev.Quantity;
			JumpRopeRecord = ev.Quantity;
		}

		private void OnDumbbelsRepMadeEvent(GameEvents.DumbbelsRepMade ev) {
			CurrentDumbbelsRepMade += ev.Quantity;
			DumbbellsRecord = ev.Quantity;
		}

		/// <summary>
		/// Weight is rounded to an integer before it is reported.
		/// </summary>
		private void OnWeightUpdateEvent(GameEvents.WeightUpdateEvent ev) {
			MonoBehaviourSingleton<SocialManager>.Instance.ReportLeaderboardProgress("com.fitthefat2.currentweight", Mathf.RoundToInt(ev.Weight));
		}
		#endregion
}
