using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

// The gym activities boxing and dumbbells, yoga, the activity HUD and the activity tutorials.
public class ActivityTests
{
	static float Stat(StatDataModel.EnumStatsType type)
	{
		return StatsManager.Instance.GetCurrentResource(type);
	}

	static void Click(string name)
	{
		Assert.True(GameHost.RunUntil(() => GameHost.Screen().Exists(l => l.StartsWith(name + ":")), 20f), name + " not shown");
		GameHost.Command("click " + name, s => Assert.Fail(s));
		GameHost.RunUntil(() => !GameHost.Screen().Exists(l => l.StartsWith(name + ":")), 2f);
	}

	static GameStateActivity<T> Activity<T>() where T : ActivityProp
	{
		return GameStateManager.Instance.currentGameState as GameStateActivity<T>;
	}

	static bool Playing<T>() where T : ActivityProp
	{
		return Activity<T>() != null && Activity<T>().currentState == GameStateActivity<T>.State.Playing;
	}

	// Boots a new player, closes the first-session tutorial, unlocks the activity in the gym and starts it.
	static void StartGymActivity(string button, string itemId)
	{
		GameSession.BootToBedroom(GameSession.NewFolder());
		for (int i = 0; i < 3; i++)
			Click("OkButton");
		Click("GymButton");
		Click(button);
		Click("BuyButton");
		Assert.True(GameHost.RunUntil(() => ActivityManager.Instance.GetActivityLevel(itemId) == 1));
		Click(button);
		Assert.True(GameHost.RunUntil(() => GameStateManager.Instance.currentGameState is GameStateActivity<ActivityPropPunchingBag>
			|| GameStateManager.Instance.currentGameState is GameStateActivity<ActivityPropDumbbell>));
	}

	// The markers the punching bag shows now (its PunchingBagTargetInfo).
	static PunchingBagTargetInfo Markers()
	{
		ActivityPropPunchingBag bag = UnityEngine.Object.FindObjectOfType<ActivityPropPunchingBag>();
		return (PunchingBagTargetInfo)typeof(ActivityPropPunchingBag).GetField("currentInfo", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(bag);
	}

	static void PunchMarkers()
	{
		Assert.True(GameHost.RunUntil(() => Markers().currentTargets.Exists(t => !t.completed), 5f), "no marker");
		foreach (PunchingBagTarget target in Markers().currentTargets.ToArray())
			GameHost.Command("tap " + target.transform.name, s => Assert.Fail(s));
		GameHost.Frames(1);
	}

	[Fact]
	public void BoxingRoundAfterItsTutorialPaysCoinsAndReturnsToTheGym()
	{
		StartGymActivity("BoxingButton", "com.fitthefat2.activity_boxing");
		float xp = Stat(StatDataModel.EnumStatsType.XP);
		Click("OkButton");
		Assert.True(GameHost.RunUntil(() => GameHost.Screen().Contains("Message: Tap Stop when you want to finish.")));
		GameObject arrow = GameObject.Find("TutorialArrow");
		Assert.Equal(GameObject.Find("StopButton").transform.position, arrow.transform.position);
		Assert.False(Playing<ActivityPropPunchingBag>());
		Click("OkButton");
		Assert.False(arrow.activeSelf);
		Assert.Equal(xp + 10f, Stat(StatDataModel.EnumStatsType.XP), 2);
		Assert.Contains(GameHost.Screen(), l => l.StartsWith("Count: "));
		Assert.True(GameHost.RunUntil(Playing<ActivityPropPunchingBag>, 5f));

		for (int punches = 0; punches < 10; punches++)
			PunchMarkers();
		Assert.Contains("Punches: 10 punches", GameHost.Screen());
		uint coins = InventoryManager.Instance.Coins;
		Click("StopButton");
		Assert.True(GameHost.RunUntil(() => GameHost.InState<GameStateGym>()));
		Assert.Equal(10, PlayerManager.Instance.BoxingRecord);
		Assert.Contains(GameHost.Screen(), l => l.Contains("You earned 10 coins"));
		Click("CollectButton");
		Assert.True(GameHost.RunUntil(() => InventoryManager.Instance.Coins == coins + 10));
		Assert.Null(UnityEngine.Object.FindObjectOfType<ActivityPropPunchingBag>());
	}

	[Fact]
	public void DumbbellRepsApplyTheRepEffectAndTheInputTimeoutEndsTheSet()
	{
		StartGymActivity("DumbbellsButton", "com.fitthefat2.activity_dumbbells");
		Assert.True(GameHost.RunUntil(Playing<ActivityPropDumbbell>, 5f));
		float muscle = Stat(StatDataModel.EnumStatsType.MUSCLE), fat = Stat(StatDataModel.EnumStatsType.FAT);
		for (int rep = 0; rep < 5; rep++)
		{
			GameHost.Command("tap Dumbbells(Clone)", s => Assert.Fail(s));
			GameHost.Command("wait 1", s => { });
		}
		Assert.Equal(muscle + 5 * 0.2f, Stat(StatDataModel.EnumStatsType.MUSCLE), 3);
		Assert.Equal(fat - 5 * 0.05f, Stat(StatDataModel.EnumStatsType.FAT), 3);
		uint coins = InventoryManager.Instance.Coins;

		GameHost.Command("wait 10", s => { });
		Assert.True(GameHost.RunUntil(() => GameHost.InState<GameStateGym>()));
		Assert.Equal(5, PlayerManager.Instance.DumbbellsRecord);
		Click("CollectButton");
		Assert.True(GameHost.RunUntil(() => InventoryManager.Instance.Coins == coins + 5));
	}

	[Fact]
	public void YogaFromItsRewardRecoversStaminaOnceADayAndGoesBackToTheBedroom()
	{
		GameSession.BootToBedroom(GameSession.NewFolder());
		for (int i = 0; i < 3; i++)
			Click("OkButton");
		Assert.True(PlayerManager.Instance.CanPlayYoga);
		StatsManager.Instance.SetResource(StatDataModel.EnumStatsType.STAMINA, 99.5f);
		PlayerManager.Instance.AddReward(IncentivesDataModel.EnumIncentiveType.YOGA, 1, false);
		Assert.True(GameHost.RunUntil(() => GameHost.InState<GameStateYoga>()));
		Click("OkButton");
		Click("OkButton");
		Assert.True(GameHost.RunUntil(Playing<ActivityPropYogaMat>, 5f));
		Assert.Contains("StopButton: Stop", GameHost.Screen());

		Assert.True(GameHost.RunUntil(() => GameHost.InState<GameStateBedroom>(), 10f));
		Assert.True(StatsManager.Instance.IsFullResource(StatDataModel.EnumStatsType.STAMINA));
		Assert.True(GameHost.RunUntil(() => PlayFabManager.Instance.HasReadOnlyData("LastYogaSessionDate")));
		Assert.False(PlayerManager.Instance.CanPlayYoga);
	}

	[Fact]
	public void TheActivityHUDReplaysTheTutorialWithoutItsRewardAndStopsTheActivity()
	{
		StartGymActivity("BoxingButton", "com.fitthefat2.activity_boxing");
		Click("OkButton");
		Click("OkButton");
		Assert.True(GameHost.RunUntil(Playing<ActivityPropPunchingBag>, 5f));
		float xp = Stat(StatDataModel.EnumStatsType.XP);

		Click("TutorialButton");
		Assert.True(GameHost.RunUntil(() => GameHost.Screen().Contains("Message: Tap the targets on the bag before they disappear.")));
		Assert.Empty(Markers().currentTargets);
		Click("OkButton");
		Click("OkButton");
		Assert.True(GameHost.RunUntil(Playing<ActivityPropPunchingBag>, 5f));
		Assert.Equal(xp, Stat(StatDataModel.EnumStatsType.XP), 2);

		Click("StopButton");
		Assert.True(GameHost.RunUntil(() => GameHost.InState<GameStateGym>()));
		Assert.DoesNotContain("StopButton: Stop", GameHost.Screen());
	}
}
