/*
 * Tests the session lifecycle of a booted game: backend error handling and the login retry, stats
 * saved on pause and quit and restored from time away, batched backend saves, stat rates and
 * bounds, weight derived from body stats, level rewards, the back button and stat modifiers. Time
 * away is faked by moving the saved "SuspendTime" pref back with MoveSuspendTimeBack instead of
 * waiting. Time played is faked by setting Timers._lastStartTime into the past. Command waits 30
 * frames after each host command, and FinishTutorial clicks OK until no tutorial is active.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using Xunit;

public class SessionTests
{
	const StatDataModel.EnumStatsType Food = StatDataModel.EnumStatsType.FOOD;
	const StatDataModel.EnumStatsType Stamina = StatDataModel.EnumStatsType.STAMINA;

	/// <summary>
	/// Shifts the stored suspend moment into the past, so the next resume or boot sees that many
	/// seconds away. It needs a SuspendTime written by a pause or quit, and it parses and writes
	/// the value with the current culture.
	/// </summary>
	static void MoveSuspendTimeBack(double seconds)
	{
		PlayerPrefs.SetString("SuspendTime", DateTime.Parse(PlayerPrefs.GetString("SuspendTime")).AddSeconds(-seconds).ToString());
	}

	static void Command(string line)
	{
		GameHost.Command(line, s => { });
		GameHost.Frames(30);
	}

	/// <summary>
	/// Each pass waits for any OkButton label and clicks it, until TutorialManager reports no
	/// current tutorial.
	/// </summary>
	static void FinishTutorial()
	{
		while (TutorialManager.Instance.CurrentTutorial != null)
		{
			Assert.True(GameHost.RunUntil(() => GameHost.Screen().Exists(label => label.StartsWith("OkButton"))));
			Command("click OkButton");
		}
	}

	[Fact]
	public void BackendErrorsShowTheErrorDialogOrFetchTheInventoryAndLoginIsRetried()
	{
		GameSession.BootToBedroom(GameSession.NewFolder());
		FinishTutorial();
		// After the tutorial the player has 350 coins, so this 250-coin purchase leaves 100. The
		// 200-coin buy then fails on balance, and OnCallbackError is expected to refetch the
		// inventory once (one ActivitiesUpdated) without an error dialog.
		PlayFabManager.Instance.PurchaseItem("com.fitthefat2.activity_dumbbells", 250);
		GameHost.Frames(3);
		int inventories = 0;
		GameEngine.Instance.EventManager.AddListener<GameEvents.ActivitiesUpdated>(e => inventories++);
		PlayFabClientAPI.PurchaseItem(new PurchaseItemRequest { ItemId = "com.fitthefat2.activity_boxing", VirtualCurrency = "CO", Price = 200 }, r => { }, PlayFabManager.Instance.OnCallbackError);
		GameHost.Frames(3);
		Assert.Equal(1, inventories);
		Assert.DoesNotContain("Title: Error", GameHost.Screen());

		// A request at price 20 must instead show the error dialog with the transaction message,
		// and OK must close it.
		PlayFabClientAPI.PurchaseItem(new PurchaseItemRequest { ItemId = "com.fitthefat2.activity_boxing", VirtualCurrency = "CO", Price = 20 }, r => { }, PlayFabManager.Instance.OnCallbackError);
		GameHost.Frames(3);
		Assert.Contains("Title: Error", GameHost.Screen());
		Assert.Contains("Message: The transaction could not be completed. Please try again.", GameHost.Screen());
		Command("click OkButton");
		Assert.DoesNotContain("Title: Error", GameHost.Screen());

		// OnLoginError is private and is reached through reflection with a ServiceUnavailable
		// error.
		typeof(PlayFabManager).GetMethod("OnLoginError", BindingFlags.NonPublic | BindingFlags.Instance)
			.Invoke(PlayFabManager.Instance, new object[] { new PlayFabError { Error = PlayFabErrorCode.ServiceUnavailable, ErrorMessage = "down" } });
		GameHost.Frames(2);
		Assert.Contains("Message: The server is not available right now. Please try again later.", GameHost.Screen());
		Assert.Contains("OkButton: Retry", GameHost.Screen());
		// The dialog's OK button reads Retry, and clicking it must run the login again, which logs
		// LogLogin.
		string log = GameSession.Logged(() => Command("click OkButton"));
		Assert.Contains("LogLogin(\"DeviceId\", True", log);
	}

	[Fact]
	public void PauseResumeAndQuitSaveTheStatsAndTimeAwayRestoresThemByTheirFormulas()
	{
		string folder = GameSession.NewFolder();
		GameSession.BootToBedroom(folder);
		StatsManager.Instance.SetResource(Food, 60f);
		StatsManager.Instance.SetResource(Stamina, 20f);
		// Pretending the session began 100 seconds ago makes the pause add about 100 seconds to
		// TimePlayed; the range allows for frame time.
		Timers._lastStartTime = DateTime.Now.AddSeconds(-100);
		Command("pause");
		Assert.InRange(UserDataManager.Instance.GetStatistic("TimePlayed"), 100, 105);
		float food = UserDataManager.Instance.GetUserData<float>("foodCurrentValue");
		float stamina = UserDataManager.Instance.GetUserData<float>("staminaCurrentValue");
		// Food is saved just under 60 because it keeps falling during the 30 frames the pause
		// command waits.
		Assert.InRange(food, 59.9f, 60f);

		// An hour away must take about 25 food and add about 50 stamina. These are the per-second
		// rates checked later, applied to 3600 seconds: 0.00695 × 3600 ≈ 25.
		MoveSuspendTimeBack(3600);
		Command("resume");
		Assert.InRange(StatsManager.Instance.GetCurrentResource(Food), food - 25.05f, food - 24.99f);
		Assert.InRange(StatsManager.Instance.GetCurrentResource(Stamina), stamina + 49.99f, stamina + 50.05f);
		// A resume must consume SuspendTime, so the same time away cannot be applied twice.
		Assert.False(PlayerPrefs.HasKey("SuspendTime"));

		Timers._lastStartTime = DateTime.Now.AddSeconds(-50);
		food = StatsManager.Instance.GetCurrentResource(Food);
		stamina = StatsManager.Instance.GetCurrentResource(Stamina);
		// Quit also writes SuspendTime, which is why it can be moved back afterwards. The next
		// boot applies the 1800 seconds as 12.5 food and 25 stamina, and TimePlayed grows by about
		// 50 to 150.
		GameSession.Quit();
		MoveSuspendTimeBack(1800);

		GameSession.BootToBedroom(folder);
		Assert.InRange(StatsManager.Instance.GetCurrentResource(Food), food - 12.55f, food - 12.49f);
		Assert.InRange(StatsManager.Instance.GetCurrentResource(Stamina), stamina + 24.99f, stamina + 25.05f);
		Assert.InRange(UserDataManager.Instance.GetStatistic("TimePlayed"), 150, 156);
	}

	[Fact]
	public void TimeAwayAddsFatAgainOnceANoWeightGainPowerupRanOut()
	{
		GameSession.BootToBedroom(GameSession.NewFolder());
		// The 600-second no-weight-gain reward is marked as started 700 seconds ago, so it has
		// already run out before the pause. The 10000 seconds away must then add about one point
		// of fat.
		PlayerManager.Instance.AddReward(IncentivesDataModel.EnumIncentiveType.NO_WEIGHT_GAIN, 600, false);
		UserDataManager.Instance.SetUserData<long>("ElapsedNoWeightGainTime", Utils.TimeUtils.Timestamp - 700);
		float fat = StatsManager.Instance.GetCurrentResource(StatDataModel.EnumStatsType.FAT);
		Command("pause");
		MoveSuspendTimeBack(10000);
		Command("resume");
		Assert.InRange(StatsManager.Instance.GetCurrentResource(StatDataModel.EnumStatsType.FAT), fat + 0.99f, fat + 1.01f);
	}

	[Fact]
	public void SaveSettingsSendsTheStatsAndAdFrequenciesToTheBackend()
	{
		GameSession.BootToBedroom(GameSession.NewFolder());
		StatsManager.Instance.SetResource(Food, 55f);
		// SaveSettings must push food, stamina and the ad counters to PlayFab user data. The
		// backend reply is read after a single frame.
		GameEngine.Instance.SaveSettings();
		GameHost.Frames(3);
		Dictionary<string, UserDataRecord> saved = null;
		PlayFabClientAPI.GetUserData(new GetUserDataRequest(), r => saved = r.Data, e => { });
		GameHost.Frames(1);
		Assert.InRange(float.Parse(saved["foodCurrentValue"].Value, CultureInfo.InvariantCulture), 54.9f, 55f);
		// Stamina was never set, so it is expected just above 80, the value it holds shortly after
		// boot.
		Assert.InRange(float.Parse(saved["staminaCurrentValue"].Value, CultureInfo.InvariantCulture), 80f, 80.1f);
		Assert.Equal("2", saved["AdsWakingUp"].Value);
		Assert.False(saved.ContainsKey("AdsOpeningGame"));
	}

	[Fact]
	public void OnlyChangedUserDataTenKeysARequestAndOnlyChangedStatisticsAreSent()
	{
		GameSession.BootToBedroom(GameSession.NewFolder());
		uint before = 0, after = 0;
		Dictionary<string, string> data = new Dictionary<string, string>();
		// 23 changed keys raise DataVersion by 3, which matches requests of at most ten keys: 10 +
		// 10 + 3.
		for (int i = 0; i < 23; i++)
			data["Key" + i] = i.ToString();
		PlayFabClientAPI.GetUserData(new GetUserDataRequest(), r => before = r.DataVersion, e => { });
		PlayFabManager.Instance.SaveUserData(data);
		PlayFabClientAPI.GetUserData(new GetUserDataRequest(), r => after = r.DataVersion, e => { });
		GameHost.Frames(3);
		Assert.Equal(before + 3, after);

		// Changing one key and saving the same dictionary again sends only that key, so the
		// version rises by exactly 1.
		data["Key5"] = "changed";
		PlayFabClientAPI.GetUserData(new GetUserDataRequest(), r => before = r.DataVersion, e => { });
		PlayFabManager.Instance.SaveUserData(data);
		PlayFabClientAPI.GetUserData(new GetUserDataRequest(), r => after = r.DataVersion, e => { });
		GameHost.Frames(3);
		Assert.Equal(before + 1, after);

		PlayFabManager.Instance.SaveStatistics(new Dictionary<string, int> { { "A", 1 }, { "B", 2 } });
		GameHost.Frames(3);
		// A is changed to 5 behind the manager's back. The next save sends only B (2 to 3),
		// because A is still 1 as last sent, so the backend keeps A at 5.
		PlayFabClientAPI.UpdatePlayerStatistics(new UpdatePlayerStatisticsRequest { Statistics = new List<StatisticUpdate> { new StatisticUpdate { StatisticName = "A", Value = 5 } } }, r => { }, e => { });
		PlayFabManager.Instance.SaveStatistics(new Dictionary<string, int> { { "A", 1 }, { "B", 3 } });
		List<StatisticValue> statistics = null;
		PlayFabClientAPI.GetPlayerStatistics(new GetPlayerStatisticsRequest(), r => statistics = r.Statistics, e => { });
		GameHost.Frames(1);
		Assert.Equal(5, statistics.Find(v => v.StatisticName == "A").Value);
		Assert.Equal(3, statistics.Find(v => v.StatisticName == "B").Value);
	}

	[Fact]
	public void FoodAndStaminaFollowTheirRatesTheBarsFollowAndFullFoodWaits()
	{
		GameSession.BootToBedroom(GameSession.NewFolder());
		StatsManager.Instance.SetResource(Food, 50.51f);
		StatsManager.Instance.SetResource(Stamina, 40f);
		// At 60 frames a second, 120 frames are 2 seconds: food falls by 0.0139 and stamina rises
		// by 0.0278, about 0.00695 and 0.0139 per second.
		GameHost.Frames(120);
		Assert.InRange(StatsManager.Instance.GetCurrentResource(Food), 50.51f - 0.0139f - 0.0002f, 50.51f - 0.0139f + 0.0002f);
		Assert.InRange(StatsManager.Instance.GetCurrentResource(Stamina), 40f + 0.0278f - 0.0003f, 40f + 0.0278f + 0.0003f);
		// 50.5 food shows as a whole 50% on the bar.
		Assert.Contains("Food: Food 50%", GameHost.Screen());

		// Adding 100 caps food at 100. It must stay there for 59 seconds and start falling within
		// the next 2 seconds.
		StatsManager.Instance.AddResource(Food, 100f);
		GameHost.Frames(59 * 60);
		Assert.Equal(100f, StatsManager.Instance.GetCurrentResource(Food));
		GameHost.Frames(2 * 60);
		Assert.True(StatsManager.Instance.GetCurrentResource(Food) < 100f);
	}

	[Fact]
	public void FitnessChangesMoveTheWeightAndKeepTheBodyWithinItsLimit()
	{
		GameSession.BootToBedroom(GameSession.NewFolder());
		List<GameEvents.WeightUpdateEvent> updates = new List<GameEvents.WeightUpdateEvent>();
		GameEngine.Instance.EventManager.AddListener<GameEvents.WeightUpdateEvent>(updates.Add);
		// Removing 10 fat points takes the pet down to 67.5 kg, a 5 kg loss that the event reports
		// in pounds as 5 × 2.20462.
		StatsManager.Instance.AddResource(StatDataModel.EnumStatsType.FAT, -10f);
		Assert.Equal(67.5f, FitnessManager.Instance.CurrentWeight);
		Assert.Equal(67.5f, updates[0].Weight);
		Assert.Equal(5f * 2.20462f, updates[0].LbsLost, 3);
		Assert.Contains("Weight: 67.5 kg", GameHost.Screen());

		// Filling muscle to 100 leaves fat at 15 and thin at 5. Thin cannot grow past 5
		// afterwards.
		StatsManager.Instance.AddResource(StatDataModel.EnumStatsType.MUSCLE, 100f);
		Assert.Equal(15f, StatsManager.Instance.GetCurrentResource(StatDataModel.EnumStatsType.FAT));
		Assert.Equal(100f, StatsManager.Instance.GetCurrentResource(StatDataModel.EnumStatsType.MUSCLE));
		Assert.Equal(5f, StatsManager.Instance.GetCurrentResource(StatDataModel.EnumStatsType.THIN));
		StatsManager.Instance.AddResource(StatDataModel.EnumStatsType.THIN, 10f);
		Assert.Equal(5f, StatsManager.Instance.GetCurrentResource(StatDataModel.EnumStatsType.THIN));
	}

	[Fact]
	public void XpPastTheLevelRaisesItAndTheNextStartGrantsTheRewardsOnceAndTheModifiers()
	{
		string folder = GameSession.NewFolder();
		GameSession.BootToBedroom(folder);
		FinishTutorial();
		GameHost.Frames(10);
		uint coins = InventoryManager.Instance.Coins;
		// 50 XP gives a 0.5 progress, so level 1 needs 100 XP. A total of 1600 XP reaches level 5
		// with one third of that level done.
		StatsManager.Instance.AddResource(StatDataModel.EnumStatsType.XP, 50f);
		Assert.Equal(0.5f, PlayerManager.Instance.XpPercent);
		StatsManager.Instance.AddResource(StatDataModel.EnumStatsType.XP, 1550f);
		Assert.Equal(5, UserDataManager.Instance.GetStatistic("PlayerLevel"));
		Assert.Equal(1f / 3f, PlayerManager.Instance.XpPercent, 4);
		GameSession.Quit();

		// The level-up rewards are paid at the next start: 50, 75, 100 and 125 coins for levels 2
		// to 5, along with a stamina maximum of 120.
		GameSession.BootToBedroom(folder);
		GameHost.Frames(10);
		Assert.Equal(5u, PlayerManager.Instance.Level);
		Assert.Equal(120f, StatsManager.Instance.GetMaxResourceStorage(Stamina), 3);
		Assert.Equal(coins + 50 + 75 + 100 + 125, InventoryManager.Instance.Coins);
		GameSession.Quit();

		// A third boot must not pay the same rewards again, so the total stays at coins + 350.
		GameSession.BootToBedroom(folder);
		GameHost.Frames(10);
		Assert.Equal(coins + 350, InventoryManager.Instance.Coins);
	}

	[Fact]
	public void BackButtonClosesTheTopPopupOrMovesTheAppToTheBack()
	{
		GameSession.BootToBedroom(GameSession.NewFolder());
		FinishTutorial();
		Command("click SettingsButton");
		Assert.Contains("Title: Settings", GameHost.Screen());
		// With a popup open, Escape only closes it and does not log moveTaskToBack.
		string log = GameSession.Logged(() => Command("key Escape"));
		Assert.DoesNotContain("Title: Settings", GameHost.Screen());
		Assert.DoesNotContain("moveTaskToBack", log);
		// With nothing left to close, Escape must send the app to the back.
		Assert.Contains("moveTaskToBack(True)", GameSession.Logged(() => Command("key Escape")));
	}

	[Fact]
	public void ModifiersAreSummedByIdAndStatsKeepTheirBounds()
	{
		GameSession.BootToBedroom(GameSession.NewFolder());
		BaseStat stamina = StatsManager.Instance.GetStat(Stamina);
		// The modifiers are given as expression strings, and two entries share id "b". The
		// resulting maximum of 150 also caps the 500 added stamina.
		stamina.AddModifier(new BaseStat.Modifier("a", "Max", "0.5"));
		stamina.AddModifier(new BaseStat.Modifier("b", "Max", "0.25 * 4"));
		stamina.AddModifier(new BaseStat.Modifier("b", "Max", "3"));
		Assert.Equal(150f, stamina.Max);
		StatsManager.Instance.AddResource(Stamina, 500f);
		Assert.Equal(150f, stamina.Value);
		// A "Value" modifier of 2 makes setting 10 read back as 20.
		stamina.AddModifier(new BaseStat.Modifier("c", "Value", "2"));
		StatsManager.Instance.SetResource(Stamina, 10f);
		Assert.Equal(20f, stamina.Value);
		// RemoveModifier drops each of "a" and "b" by id. With only "d" left the maximum reads
		// 100, and a large negative add stops at 0.
		stamina.RemoveModifier("a");
		stamina.RemoveModifier("b");
		stamina.AddModifier(new BaseStat.Modifier("d", "Max", "-2"));
		Assert.Equal(100f, stamina.Max);
		StatsManager.Instance.AddResource(Stamina, -500f);
		Assert.Equal(0f, stamina.Value);
	}

	[Fact]
	public void XpBelowAWholePointOverTheLevelKeepsItAndXpPastTheLastLevelStopsThere()
	{
		GameSession.BootToBedroom(GameSession.NewFolder());
		// Half a point over the 100 XP of level 1 does not reach level 2, so progress reads
		// exactly 1.
		StatsManager.Instance.AddResource(StatDataModel.EnumStatsType.XP, 100.5f);
		Assert.Equal(1u, PlayerManager.Instance.Level);
		Assert.Equal(1f, PlayerManager.Instance.XpPercent);
		// XP far past the last level stops the level at MaxLevels, but the full XP total is kept
		// and survives a save and restore.
		StatsManager.Instance.AddResource(StatDataModel.EnumStatsType.XP, 200000f);
		Assert.Equal((uint)PlayerManager.Instance.MaxLevels, PlayerManager.Instance.Level);
		Assert.Equal(200100.5f, StatsManager.Instance.GetCurrentResource(StatDataModel.EnumStatsType.XP));
		StatsManager.Instance.SaveStats();
		StatsManager.Instance.RestoreStats();
		Assert.Equal(200100.5f, StatsManager.Instance.GetCurrentResource(StatDataModel.EnumStatsType.XP));
	}
}
