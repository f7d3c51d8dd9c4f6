using System;
using System.Collections.Generic;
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

	static string Logged(Action action)
	{
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try
		{
			action();
		}
		finally
		{
			Console.SetOut(console);
		}
		return log.ToString();
	}

	static void MoveSuspendTimeBack(double seconds)
	{
		PlayerPrefs.SetString("SuspendTime", DateTime.UtcNow.AddSeconds(-seconds).ToString());
	}

	static void Command(string line)
	{
		GameHost.Command(line, s => { });
		GameHost.Frames(30);
	}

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
		PlayFabManager.Instance.PurchaseItem("com.fitthefat2.activity_dumbbells", 250);
		GameHost.Frames(3);
		int inventories = 0;
		GameEngine.Instance.EventManager.AddListener<GameEvents.ActivitiesUpdated>(e => inventories++);
		PlayFabClientAPI.PurchaseItem(new PurchaseItemRequest { ItemId = "com.fitthefat2.activity_boxing", VirtualCurrency = "CO", Price = 200 }, r => { }, PlayFabManager.Instance.OnCallbackError);
		GameHost.Frames(3);
		Assert.Equal(1, inventories);
		Assert.DoesNotContain("Title: Error", GameHost.Screen());

		PlayFabClientAPI.PurchaseItem(new PurchaseItemRequest { ItemId = "com.fitthefat2.activity_boxing", VirtualCurrency = "CO", Price = 20 }, r => { }, PlayFabManager.Instance.OnCallbackError);
		GameHost.Frames(3);
		Assert.Contains("Title: Error", GameHost.Screen());
		Assert.Contains("Message: The transaction could not be completed. Please try again.", GameHost.Screen());
		Command("click OkButton");
		Assert.DoesNotContain("Title: Error", GameHost.Screen());

		typeof(PlayFabManager).GetMethod("OnLoginError", BindingFlags.NonPublic | BindingFlags.Instance)
			.Invoke(PlayFabManager.Instance, new object[] { new PlayFabError { Error = PlayFabErrorCode.ServiceUnavailable, ErrorMessage = "down" } });
		GameHost.Frames(2);
		Assert.Contains("Message: The server is not available right now. Please try again later.", GameHost.Screen());
		Assert.Contains("OkButton: Retry", GameHost.Screen());
		string log = Logged(() => Command("click OkButton"));
		Assert.Contains("LogLogin(\"DeviceId\", True", log);
	}

	[Fact]
	public void PauseResumeAndQuitSaveTheStatsAndTimeAwayRestoresThemByTheirFormulas()
	{
		string folder = GameSession.NewFolder();
		GameSession.BootToBedroom(folder);
		StatsManager.Instance.SetResource(Food, 60f);
		StatsManager.Instance.SetResource(Stamina, 20f);
		Timers._lastStartTime = DateTime.Now.AddSeconds(-100);
		Command("pause");
		Assert.InRange(UserDataManager.Instance.GetStatistic("TimePlayed"), 100, 101);
		float food = UserDataManager.Instance.GetUserData<float>("foodCurrentValue");
		float stamina = UserDataManager.Instance.GetUserData<float>("staminaCurrentValue");
		Assert.InRange(food, 59.9f, 60f);

		MoveSuspendTimeBack(3600);
		Command("resume");
		Assert.InRange(StatsManager.Instance.GetCurrentResource(Food), food - 25.01f, food - 24.9f);
		Assert.InRange(StatsManager.Instance.GetCurrentResource(Stamina), stamina + 49.9f, stamina + 50.1f);
		Assert.False(PlayerPrefs.HasKey("SuspendTime"));

		Timers._lastStartTime = DateTime.Now.AddSeconds(-50);
		GameSession.Quit();
		food = UserDataManager.Instance.GetUserData<float>("foodCurrentValue");
		stamina = UserDataManager.Instance.GetUserData<float>("staminaCurrentValue");
		MoveSuspendTimeBack(1800);

		GameSession.BootToBedroom(folder);
		Assert.InRange(StatsManager.Instance.GetCurrentResource(Food), food - 12.6f, food - 12.4f);
		Assert.InRange(StatsManager.Instance.GetCurrentResource(Stamina), stamina + 24.9f, stamina + 25.1f);
		Assert.InRange(UserDataManager.Instance.GetStatistic("TimePlayed"), 150, 152);
	}
}
