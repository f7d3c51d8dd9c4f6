using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The home jobs: bedroom, bed, sleep, cheat meal, power-ups, touch reactions, kitchen and eating.
public class HomeTests
{
	static void Home()
	{
		GameSession.BootToBedroom(GameSession.NewFolder());
		RunUntil(() => GameObject.Find("Bed") != null, "the bed");
		CloseMessages();
	}

	static void CloseMessages()
	{
		for (int i = 0; i < 20 && (TutorialManager.Instance.CurrentTutorial != null || GameHost.Screen().Contains("OkButton: OK")); i++)
		{
			if (GameHost.Screen().Contains("OkButton: OK"))
				Input("click OkButton");
			GameHost.Frames(30);
		}
	}

	static void Input(string command)
	{
		GameHost.Command(command, line => Assert.Fail(line));
	}

	static bool InBaseState(string name)
	{
		return Player.Instance.animator.GetCurrentAnimatorStateInfo(0).IsName(name);
	}

	static float Stat(StatDataModel.EnumStatsType type)
	{
		return StatsManager.Instance.GetCurrentResource(type);
	}

	static void RunUntil(Func<bool> condition, string what, float seconds = 20f)
	{
		Assert.True(GameHost.RunUntil(condition, seconds), what);
	}

	[Fact]
	public void TheBedroomIsEnteredFromTheGameStatesHudWithTheBedOfTheSleepLevel()
	{
		Home();
		Input("click GymButton");
		RunUntil(() => GameHost.InState<GameStateGym>() && GameHost.Screen().Contains("BedroomButton: Bedroom"), "gym");
		Input("click BedroomButton");
		RunUntil(() => GameHost.InState<GameStateBedroom>() && GameObject.Find("BedProp(Clone)") != null, "bedroom with its bed");

		Assert.Equal("prop_bed_1", GameObject.Find("BedProp(Clone)").GetComponent<ActivityProp>().DataModel.ItemId);
		Assert.Contains("KitchenButton: Kitchen", GameHost.Screen());
		Assert.Contains("InventoryButton: Inventory", GameHost.Screen());
		Assert.DoesNotContain("BedroomButton: Bedroom", GameHost.Screen());
		Assert.Contains(SoundManager.Instance.GetComponentsInChildren<Sound>(), sound => sound.name == "Music/Main" && sound.IsPlaying);
	}

	[Fact]
	public void TappingTheBedStartsTheSleepTutorialThenReactsToFullStaminaOrSleeps()
	{
		Home();
		Input("tap Bed");
		GameHost.Frames(5);
		Assert.True(TutorialManager.Instance.CurrentTutorial != null && !TutorialManager.Instance.IsSleepTutorialFinished());
		CloseMessages();
		Assert.True(TutorialManager.Instance.IsSleepTutorialFinished());

		StatsManager.Instance.SetResource(StatDataModel.EnumStatsType.STAMINA, 100f);
		Input("tap Bed");
		GameHost.Frames(3);
		Assert.True(InBaseState("Stamina Full"));
		Assert.NotEqual(Vector3.one, GameObject.Find("Stamina").transform.localScale);
		Assert.True(GameHost.InState<GameStateBedroom>());

		StatsManager.Instance.SetResource(StatDataModel.EnumStatsType.STAMINA, 50f);
		GameHost.Frames(150);
		Input("tap Bed");
		RunUntil(() => GameHost.InState<GameStateSleep>(), "sleep");
	}
}
