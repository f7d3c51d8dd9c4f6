using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class GymTests
{
	const string Treadmill = "com.fitthefat2.activity_treadmill";
	const string JumpRope = "com.fitthefat2.activity_jump_rope";

	static void Click(string name)
	{
		string error = null;
		GameHost.Command("click " + name, s => error = s);
		Assert.Null(error);
		GameHost.Frames(30);
	}

	static void Tap(string name = "Player")
	{
		GameHost.Command("tap " + name, s => { });
		GameHost.Frames(1);
	}

	static bool Shows(string label)
	{
		return GameHost.Screen().Any(l => l.StartsWith(label));
	}

	static int Coins()
	{
		return int.Parse(GameHost.Screen().First(l => l.StartsWith("Coins: ")).Substring(7));
	}

	static void CloseTutorial()
	{
		while (GameHost.RunUntil(() => Shows("OkButton"), 2f))
			Click("OkButton");
	}

	// A new player (300 coins) closes the first-session tutorial (50 coins) and goes to the gym.
	static string NewPlayerInGym()
	{
		string folder = GameSession.NewFolder();
		GameSession.BootToBedroom(folder);
		CloseTutorial();
		Assert.True(GameHost.RunUntil(() => Shows("Coins: 350"), 5f));
		Click("GymButton");
		Assert.True(GameHost.RunUntil(() => GameHost.InState<GameStateGym>() && Shows("TreadmillButton: Treadmill (locked)"), 5f));
		return folder;
	}

	static void Unlock(string button, string unlocked)
	{
		Click(button);
		Click("BuyButton");
		Assert.True(GameHost.RunUntil(() => GameHost.Screen().Contains(unlocked), 5f));
	}

	static GameStateActivity<P> Start<P>(string button) where P : ActivityProp
	{
		Click(button);
		Assert.True(GameHost.RunUntil(() => GameHost.InState<GameStateActivity<P>>(), 5f));
		CloseTutorial();
		GameStateActivity<P> state = (GameStateActivity<P>)GameStateManager.Instance.currentGameState;
		Assert.True(GameHost.RunUntil(() => state.currentState == GameStateActivity<P>.State.Playing, 10f));
		return state;
	}

	// Lets game time pass with a tap every `every` seconds until the condition holds.
	static bool PlayUntil(Func<bool> condition, float seconds, float every = 2f)
	{
		for (float t = 0; t < seconds; t += every)
		{
			if (GameHost.RunUntil(condition, every))
				return true;
			Tap();
		}
		return condition();
	}

	static int RewardCoins()
	{
		Assert.True(GameHost.RunUntil(() => GameHost.InState<GameStateGym>() && Shows("CollectButton"), 10f));
		string message = GameHost.Screen().First(l => l.StartsWith("Message: Efficiency"));
		return int.Parse(Regex.Match(message, @"earned (\d+) coins").Groups[1].Value);
	}

	static float Stat(StatDataModel.EnumStatsType type)
	{
		return StatsManager.Instance.GetCurrentResource(type);
	}

	[Fact]
	public void GymButtonsStartTheActivityOrRefuseWhenTiredOrHungry()
	{
		NewPlayerInGym();
		Unlock("TreadmillButton", "TreadmillButton: Treadmill");

		StatsManager.Instance.SetResource(StatDataModel.EnumStatsType.STAMINA, 5f);
		Click("TreadmillButton");
		Assert.True(GameHost.InState<GameStateGym>());
		Assert.True(Player.Instance.IsPlayingReaction(AnimationConstants.Reaction.SitTired));

		Player.Instance.StopCurrentReaction();
		StatsManager.Instance.SetResource(StatDataModel.EnumStatsType.STAMINA, 80f);
		StatsManager.Instance.SetResource(StatDataModel.EnumStatsType.FOOD, 5f);
		Click("TreadmillButton");
		Assert.True(GameHost.InState<GameStateGym>());
		Assert.True(Player.Instance.IsPlayingReaction(AnimationConstants.Reaction.Hungry));

		StatsManager.Instance.SetResource(StatDataModel.EnumStatsType.FOOD, 80f);
		Click("TreadmillButton");
		Assert.True(GameHost.InState<GameStateTreadmill>());
		Assert.Equal(Treadmill, ActivityManager.Instance.CurrentActivity.ItemId);
	}

	[Fact]
	public void UnlockingAnActivityPaysItsPriceAndOpensIt()
	{
		NewPlayerInGym();
		Click("TreadmillButton");
		Assert.Contains("Message: Unlock Treadmill for 100 coins?", GameHost.Screen());
		Click("BuyButton");
		Assert.True(GameHost.RunUntil(() => GameHost.Screen().Contains("TreadmillButton: Treadmill"), 5f));
		Assert.Equal(250, Coins());
		Assert.Equal(1u, ActivityManager.Instance.GetActivityLevel(Treadmill));
		Assert.True(InventoryManager.Instance.PropItemsDictionary.ContainsKey("prop_treadmill_1"));
		Assert.True(Shows("TreadmillUpgradeButton"));
	}

	[Fact]
	public void UpgradingTheTreadmillBuysTheNextPropThatTheActivityThenUses()
	{
		NewPlayerInGym();
		Unlock("TreadmillButton", "TreadmillButton: Treadmill");
		Click("TreadmillUpgradeButton");
		Assert.Contains("Message: Upgrade Treadmill to level 2 for 150 coins?", GameHost.Screen());
		Click("UpgradeButton");
		Assert.True(GameHost.RunUntil(() => ActivityManager.Instance.GetActivityLevel(Treadmill) == 2 && Coins() == 100, 5f));

		Start<ActivityPropTreadmill>("TreadmillButton");
		Assert.Equal("prop_treadmill_2", UnityEngine.Object.FindObjectOfType<ActivityPropTreadmill>().DataModel.ItemId);
	}

	[Fact]
	public void ShortBalanceOpensTheNoCoinsPopupAndABackendRefusalShowsTheError()
	{
		string folder = NewPlayerInGym();
		Unlock("DumbbellsButton", "DumbbellsButton: Dumbbells");
		Assert.Equal(100, Coins());
		Click("JumpRopeButton");
		Click("BuyButton");
		Assert.Contains("Message: You need 150 coins but you have 100.", GameHost.Screen());
		Click("CloseButton");
		Click("DumbbellsUpgradeButton");
		Click("UpgradeButton");
		Assert.Contains("Message: You need 150 coins but you have 100.", GameHost.Screen());
		Click("CloseButton");
		Assert.Equal(1u, ActivityManager.Instance.GetActivityLevel("com.fitthefat2.activity_dumbbells"));

		// Another device spent the coins: the backend refuses what the client thought it could pay.
		string account = Directory.GetFiles(Path.Combine(folder, "playfab"), "*.json").Single();
		File.WriteAllText(account, Regex.Replace(File.ReadAllText(account), "\"CO\": \\d+", "\"CO\": 0"));
		Click("TreadmillButton");
		Click("BuyButton");
		Assert.True(GameHost.RunUntil(() => Shows("Message: " + UI.LocalizationManager.Instance.GetLocalizedEntry("$shop.purchase.error.text")), 5f));
		Assert.Equal(0u, ActivityManager.Instance.GetActivityLevel(Treadmill));
	}
}
