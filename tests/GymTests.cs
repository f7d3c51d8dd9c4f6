/*
 * Drives the booted game through the gym screen with text commands. It checks unlocking,
 * upgrading, refusal when tired or hungry, the treadmill and jump rope runs, and the treadmill
 * band controller on its own. Helpers send click and tap commands to GameHost, then advance frames
 * or poll RunUntil against a deadline in seconds. Screen checks read the label-prefixed text lines
 * that GameHost.Screen returns. Most scenarios start from NewPlayerInGym on a fresh save folder,
 * so coin figures follow from its 350-coin start. Tests run one at a time, because the managers
 * are singletons and GameSession turns off parallel tests.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class GymTests
{
	/// <summary>
	/// This is the activity id used for the treadmill's level lookups and data checks.
	/// </summary>
	const string Treadmill = "com.fitthefat2.activity_treadmill";

	/// <summary>
	/// Fails the test on any error the command reports, then gives the UI 30 frames to react.
	/// </summary>
	static void Click(string name)
	{
		string error = null;
		GameHost.Command("click " + name, s => error = s);
		Assert.Null(error);
		GameHost.Frames(30);
	}

	/// <summary>
	/// Ignores any command error and advances only one frame, so the tap lands close to the frame
	/// the caller chose.
	/// </summary>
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
		// Reads the number after the seven-character "Coins: " prefix on the first matching line;
		// this throws if no such line is shown.
		return int.Parse(GameHost.Screen().First(l => l.StartsWith("Coins: ")).Substring(7));
	}

	static void CloseTutorial()
	{
		// A tutorial can have several pages, so OK is clicked until no OkButton appears within 2
		// seconds.
		while (GameHost.RunUntil(() => Shows("OkButton"), 2f))
			Click("OkButton");
	}

	// A new player (300 coins) closes the first-session tutorial (50 coins) and goes to the gym.
	static string NewPlayerInGym()
	{
		string folder = GameSession.NewFolder();
		GameSession.BootToBedroom(folder);
		CloseTutorial();
		// The 300 starting coins plus the tutorial's 50 give 350.
		Assert.True(GameHost.RunUntil(() => Shows("Coins: 350"), 5f));
		Click("GymButton");
		Assert.True(GameHost.RunUntil(() => GameHost.InState<GameStateGym>() && Shows("TreadmillButton: Treadmill (locked)"), 5f));
		return folder;
	}

	static void Unlock(string button, string unlocked)
	{
		Click(button);
		Click("BuyButton");
		// Waits for the exact unlocked label line, for example "TreadmillButton: Treadmill"
		// without "(locked)".
		Assert.True(GameHost.RunUntil(() => GameHost.Screen().Contains(unlocked), 5f));
	}

	/// <summary>
	/// Clicks the activity button and waits for that activity's state. It then closes the activity
	/// tutorial and allows up to 10 seconds to reach Playing before returning the state.
	/// </summary>
	static GameStateActivity<P> Start<P>(string button) where P : ActivityProp
	{
		Click(button);
		Assert.True(GameHost.RunUntil(() => GameHost.InState<GameStateActivity<P>>(), 5f));
		CloseTutorial();
		GameStateActivity<P> state = (GameStateActivity<P>)GameStateManager.Instance.currentGameState;
		Assert.True(GameHost.RunUntil(() => state.currentState == GameStateActivity<P>.State.Playing, 10f));
		return state;
	}

	// Lets game time pass with a tap every `every` seconds until the condition holds. A treadmill's
	// stumbles are spaced on the clock: given one, its last stumble is moved back before each wait.
	static bool PlayUntil(Func<bool> condition, float seconds, float every = 2f, object treadmill = null)
	{
		// Each pass waits up to `every` seconds with a tap in between, so 15 seconds at 0.3 gives
		// 50 waits. The final check runs after the last tap.
		for (float t = 0; t < seconds; t += every)
		{
			if (treadmill != null)
				typeof(GameStateTreadmill).GetField("lastStumble", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(treadmill, DateTime.Now.AddSeconds(-10));
			if (GameHost.RunUntil(condition, every))
				return true;
			Tap();
		}
		return condition();
	}

	static int RewardCoins()
	{
		// The reward message appears only back in the gym, so both conditions are awaited.
		Assert.True(GameHost.RunUntil(() => GameHost.InState<GameStateGym>() && Shows("CollectButton"), 10f));
		string message = GameHost.Screen().First(l => l.StartsWith("Message: Efficiency"));
		// Pulls N out of "earned N coins" in the efficiency message.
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

		// With stamina at 5 the click keeps the player in the gym with the tired reaction.
		StatsManager.Instance.SetResource(StatDataModel.EnumStatsType.STAMINA, 5f);
		Click("TreadmillButton");
		Assert.True(GameHost.InState<GameStateGym>());
		Assert.True(Player.Instance.IsPlayingReaction(AnimationConstants.Reaction.SitTired));

		// Clears the tired reaction before the hungry refusal is checked.
		Player.Instance.StopCurrentReaction();
		StatsManager.Instance.SetResource(StatDataModel.EnumStatsType.STAMINA, 80f);
		StatsManager.Instance.SetResource(StatDataModel.EnumStatsType.FOOD, 5f);
		Click("TreadmillButton");
		Assert.True(GameHost.InState<GameStateGym>());
		Assert.True(Player.Instance.IsPlayingReaction(AnimationConstants.Reaction.Hungry));

		// With stamina and food both at 80, the same click starts the treadmill.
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
		// The 350 coins minus the 100-coin price leave 250.
		Assert.Equal(250, Coins());
		Assert.Equal(1u, ActivityManager.Instance.GetActivityLevel(Treadmill));
		// Unlocking puts the level-1 treadmill prop in the inventory, alongside level 1.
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
		// The 250 coins minus the 150 upgrade leave 100.
		Assert.True(GameHost.RunUntil(() => ActivityManager.Instance.GetActivityLevel(Treadmill) == 2 && Coins() == 100, 5f));

		Start<ActivityPropTreadmill>("TreadmillButton");
		// The run loads the level-2 prop that was just bought.
		Assert.Equal("prop_treadmill_2", UnityEngine.Object.FindObjectOfType<ActivityPropTreadmill>().DataModel.ItemId);
	}

	[Fact]
	public void ShortBalanceOpensTheNoCoinsPopupAndABackendRefusalShowsTheError()
	{
		string folder = NewPlayerInGym();
		Unlock("DumbbellsButton", "DumbbellsButton: Dumbbells");
		// Dumbbells take 350 down to 100, which is short of both the 150 jump rope price and the
		// 150 dumbbells upgrade.
		Assert.Equal(100, Coins());
		Click("JumpRopeButton");
		Click("BuyButton");
		Assert.Contains("Message: You need 150 coins but you have 100.", GameHost.Screen());
		Click("CloseButton");
		Click("DumbbellsUpgradeButton");
		Click("UpgradeButton");
		Assert.Contains("Message: You need 150 coins but you have 100.", GameHost.Screen());
		Click("CloseButton");
		// The refused upgrade leaves dumbbells at level 1.
		Assert.Equal(1u, ActivityManager.Instance.GetActivityLevel("com.fitthefat2.activity_dumbbells"));

		// Another device spent the coins: the backend refuses what the client thought it could pay.
		string account = Directory.GetFiles(Path.Combine(folder, "playfab"), "*.json").Single();
		// Single() needs exactly one account file. Each matched entry is rewritten to 0 on disk
		// while the client still shows 100.
		File.WriteAllText(account, Regex.Replace(File.ReadAllText(account), "\"CO\": \\d+", "\"CO\": 0"));
		Click("TreadmillButton");
		Click("BuyButton");
		// With 100 coins against the treadmill's 100-coin price the client's own check passes. The
		// refusal therefore comes from the backend and shows the localized purchase error.
		Assert.True(GameHost.RunUntil(() => Shows("Message: " + UI.LocalizationManager.Instance.GetLocalizedEntry("$shop.purchase.error.text")), 5f));
		// Nothing was granted, so the treadmill stays at level 0.
		Assert.Equal(0u, ActivityManager.Instance.GetActivityLevel(Treadmill));
	}

	[Fact]
	public void TreadmillRunScoresStumblesFallsAndPaysItsCoinsBackInTheGym()
	{
		NewPlayerInGym();
		Unlock("TreadmillButton", "TreadmillButton: Treadmill");
		var state = Start<ActivityPropTreadmill>("TreadmillButton");
		Assert.True(TutorialManager.Instance.IsTutorialCompleted(TutorialManager.TutorialGymTreadmill));
		Assert.Equal(Treadmill, UnityEngine.Object.FindObjectOfType<ActivityPropTreadmill>().DataModel.ActivityId);

		// The band starts at 0..100, so the first seconds are inside it: the Perfect effect each frame.
		float xp = Stat(StatDataModel.EnumStatsType.XP), fat = Stat(StatDataModel.EnumStatsType.FAT), stamina = Stat(StatDataModel.EnumStatsType.STAMINA);
		GameHost.Frames(120);
		// Over 120 frames the run gains about 4 XP, burns about 0.1 fat and spends about 4
		// stamina. The ranges allow a small tolerance.
		Assert.InRange(Stat(StatDataModel.EnumStatsType.XP) - xp, 3.8f, 4.2f);
		Assert.InRange(fat - Stat(StatDataModel.EnumStatsType.FAT), 0.09f, 0.11f);
		Assert.InRange(stamina - Stat(StatDataModel.EnumStatsType.STAMINA), 3.8f, 4.2f);

		// Running at full speed leaves the shrinking band: a stumble, back to Playing; still out of the
		// band, the next stumble waits timeBetweenStumbles (on the clock). Stumbles until the fall.
		Assert.True(PlayUntil(() => state.currentState == GameStateTreadmill.State.Mistake, 15f, 0.3f));
		// Once back in Playing after a stumble, the run holds there for at least 0.5 seconds even
		// while still outside the band.
		Assert.True(PlayUntil(() => state.currentState == GameStateTreadmill.State.Playing, 3f, 0.1f));
		Assert.False(PlayUntil(() => state.currentState != GameStateTreadmill.State.Playing, 0.5f, 0.1f));
		// Passing the state rewinds lastStumble before each wait, so stumbles follow one another
		// until the fall brings Ready.
		Assert.True(PlayUntil(() => state.currentState == GameStateTreadmill.State.Ready, 15f, 0.3f, state));
		// The new round's countdown ends in Playing within 6 seconds.
		Assert.True(PlayUntil(() => state.currentState == GameStateTreadmill.State.Playing, 6f));
		// Fifteen seconds of one tap a second, with no outcome asserted, before a stumble is
		// forced.
		PlayUntil(() => false, 15f, 1f);

		// Stopped in a stumble: the stumble's end does not take the run back to Playing.
		Assert.True(PlayUntil(() => state.currentState == GameStateTreadmill.State.Mistake, 10f, 0.2f, state));
		// The balance is taken before stopping so that the reward can be checked as an exact
		// increase.
		int coins = (int)InventoryManager.Instance.Coins;
		Click("StopButton");
		int reward = RewardCoins();
		Assert.InRange(reward, 10, 20);
		Click("CollectButton");
		Assert.True(GameHost.RunUntil(() => Coins() == coins + reward, 5f));
		Assert.True(PlayerManager.Instance.CurrentMetersWalked > 0);
		// As this is the first run, its distance becomes the treadmill record.
		Assert.Equal(PlayerManager.Instance.CurrentMetersWalked, PlayerManager.Instance.TreadmillRecord);
	}

	[Fact]
	public void JumpRopeCountsJumpsAtTheFeetAndAFallStartsANewRound()
	{
		NewPlayerInGym();
		Unlock("JumpRopeButton", "JumpRopeButton: Jump rope");
		var state = Start<ActivityPropJumpRope>("JumpRopeButton");
		ActivityPropJumpRope rope = UnityEngine.Object.FindObjectOfType<ActivityPropJumpRope>();

		float xp = Stat(StatDataModel.EnumStatsType.XP), fat = Stat(StatDataModel.EnumStatsType.FAT);
		for (int i = 0; i < 12; i++)
		{
			// One jump a turn, as the rope comes down to the feet.
			Assert.True(GameHost.RunUntil(() => rope.SignedAngle > 20f && rope.SignedAngle < 40f, 3f));
			Tap();
			Assert.True(GameHost.RunUntil(() => rope.SignedAngle < -90f, 3f));
		}
		// A jump while the rope is overhead does not count.
		Assert.True(GameHost.RunUntil(() => Math.Abs(rope.SignedAngle) > 120f, 3f));
		Tap();
		// From the tenth jump of the round on, the jump effect takes the streak multiplier (1.1).
		Assert.Contains("Jumps: 12 jumps", GameHost.Screen());
		// Nine jumps at 2 XP give 18, and jumps ten to twelve at 2 × 1.1 = 2.2 give 6.6, for 24.6
		// in total. Fat works the same way: 0.9 + 3 × 0.11 = 1.23.
		Assert.InRange(Stat(StatDataModel.EnumStatsType.XP) - xp, 24.59f, 24.61f);
		Assert.InRange(fat - Stat(StatDataModel.EnumStatsType.FAT), 1.22f, 1.24f);

		// The rope hits the feet (the physics engine's trigger): two mistakes, then the fall.
		Collider feet = Player.Instance.GetComponentInChildren<Collider>();
		float stamina = Stat(StatDataModel.EnumStatsType.STAMINA);
		for (int i = 0; i < 3; i++)
		{
			// Each call hands the rope's trigger the player's collider, as a contact would. The
			// three hits cost about 4 stamina in total.
			rope.GetComponentInChildren<ForwardPhysicsEvent>().OnTriggerEnter(feet);
			GameHost.Frames(1);
		}
		Assert.InRange(stamina - Stat(StatDataModel.EnumStatsType.STAMINA), 3.9f, 4.1f);
		// The fall starts a new round with the countdown; the stop button waits for it.
		Assert.True(GameHost.RunUntil(() => state.currentState == GameStateJumpRope.State.Ready && !Shows("StopButton"), 1f));
		Assert.True(PlayUntil(() => state.currentState == GameStateJumpRope.State.Playing, 6f));

		int coins = (int)InventoryManager.Instance.Coins;
		Click("StopButton");
		// The reward equals the 12 counted jumps.
		Assert.Equal(12, RewardCoins());
		// Efficiency counts the three failed turns against all turns; with 20 turns it would be
		// (20 − 3) × 100 / 20 = 85%.
		int efficiency = (int)Math.Round((rope.Turns - 3) * 100.0 / rope.Turns);
		Assert.Contains("Message: Efficiency " + efficiency + "%. You earned 12 coins.", GameHost.Screen());
		Click("CollectButton");
		Assert.True(GameHost.RunUntil(() => Coins() == coins + 12, 5f));
		Assert.Equal(12, PlayerManager.Instance.CurrentRopeSkipped);
		Assert.Equal(12, PlayerManager.Instance.JumpRopeRecord);
	}

	[Fact]
	public void NoInputForTenSecondsOrEmptyStaminaStopsTheActivity()
	{
		NewPlayerInGym();
		Unlock("TreadmillButton", "TreadmillButton: Treadmill");
		Start<ActivityPropTreadmill>("TreadmillButton");
		StatsManager.Instance.SetResource(StatDataModel.EnumStatsType.XP, 99f);
		// XP at 99 makes the reward report a level-up. With no taps the run is still going after
		// 9.5 seconds, and RewardCoins then waits for the stop.
		Assert.False(GameHost.RunUntil(() => GameHost.InState<GameStateGym>(), 9.5f));
		Assert.Equal(0, RewardCoins());
		Assert.Contains("Message: Efficiency 0%. You earned 0 coins.\nYou reached level 2! Reward: 50 coins.", GameHost.Screen());
		Click("CollectButton");
		// The 250 coins left after unlocking plus the 50-coin level-2 reward give 300; the run
		// itself earns 0.
		Assert.True(GameHost.RunUntil(() => Coins() == 300, 5f));

		Start<ActivityPropTreadmill>("TreadmillButton");
		// Emptying stamina ends the second run, and its message ends with the localized no-stamina
		// text.
		StatsManager.Instance.SetResource(StatDataModel.EnumStatsType.STAMINA, 0f);
		RewardCoins();
		Assert.Contains(GameHost.Screen(), l => l.EndsWith(UI.LocalizationManager.Instance.GetLocalizedEntry("$reward.nostamina.text")));
	}

	[Fact]
	public void AnActivityWhosePropDoesNotLoadStopsBackInTheGym()
	{
		NewPlayerInGym();
		Unlock("JumpRopeButton", "JumpRopeButton: Jump rope");
		PropDataModel prop = ActivityManager.Instance.GetActivity("com.fitthefat2.activity_jump_rope").GetPropData(1);

		// A prefab without the rope's prop component.
		prop.SetProperty("Props/Unknown", "PrefabName");
		// PrefabName now names a prefab without the jump rope's prop component. The click ends
		// straight at the reward in the gym, and no clone is left in the scene.
		Click("JumpRopeButton");
		Assert.True(GameHost.RunUntil(() => GameHost.InState<GameStateGym>() && Shows("CollectButton"), 5f));
		Assert.Null(GameObject.Find("Unknown(Clone)"));
	}

	[Fact]
	public void ActivityLevelsComeFromTheOwnedPropsAndAnUpgradeCostsEveryLevelUpToIt()
	{
		GameSession.BootToBedroom(GameSession.NewFolder());
		ActivityManager activities = ActivityManager.Instance;
		ActivityDataModel treadmill = activities.GetActivity(Treadmill);
		// With no treadmill prop owned the treadmill reads level 0, while yoga already reads level
		// 1.
		Assert.Equal(0u, activities.GetActivityLevel(Treadmill));
		Assert.Equal(1u, activities.GetActivityLevel("com.fitthefat2.activity_yoga"));
		Assert.Equal(typeof(GameStateTreadmill), treadmill.GameStateClassType);
		Assert.Equal(3u, activities.MaxActivityLevel);
		Assert.Equal("prop_treadmill_2", treadmill.GetPropData(2).ItemId);
		// Coins is the 100-coin unlock price that the gym scenarios charge.
		Assert.Equal(100u, treadmill.Coins);
		Assert.Equal(150u, activities.GetCoinsActivityCPL(Treadmill, treadmill.GetPropData(2)));
		Assert.Equal(450u, activities.GetCoinsActivityCPL(Treadmill, treadmill.GetPropData(3)));
	}

	[Fact]
	public void TreadmillBandShrinksAndMovesInsideItsBoundsAndKeepsItsMinimumSize()
	{
		TreadmillRangeController band = new TreadmillRangeController(0f, 100f);
		// Both ends count as inside the band, and 100.1 does not.
		Assert.True(band.IsWithinRange(0f) && band.IsWithinRange(100f) && !band.IsWithinRange(100.1f));
		// At its full 0..100 size the band has no room to move, so Move returns false.
		Assert.False(band.Move(5f, 15f));

		band.Shrink(5f, 15f, 18f);
		Assert.InRange(band.targetLowerRange, 5f, 15f);
		// Shrinking is symmetric: the lower edge lands between 5 and 15 and the upper edge mirrors
		// it, for example 10 and 90.
		Assert.Equal(100f - band.targetLowerRange, band.targetUpperRange, 3);
		// Updating is stepped until it returns false, capped at 600 steps.
		for (int i = 0; i < 600 && band.Updating(); i++) { }
		Assert.Equal(band.targetLowerRange, band.currentLowerRange);

		for (int i = 0; i < 10; i++)
		{
			band.Shrink(5f, 15f, 18f);
			for (int f = 0; f < 600 && band.Updating(); f++) { }
		}
		// Ten more shrinks bottom out at the 18-wide minimum.
		Assert.Equal(18f, band.totalRange, 3);
		// Once it is narrower than its bounds the band can move, and it keeps its 18 width inside
		// 0..100.
		Assert.True(band.Move(5f, 15f));
		for (int i = 0; i < 600 && band.Updating(); i++) { }
		Assert.Equal(18f, band.totalRange, 3);
		Assert.True(band.currentLowerRange >= 0f && band.currentUpperRange <= 100f);
	}

	// A player who watches the HUD and taps whenever the speed falls below the middle of the band.
	static void RunInTheBand(int frames)
	{
		for (int f = 0; f < frames; f++)
		{
			var screen = GameHost.Screen();
			int speed = int.Parse(Regex.Match(screen.First(l => l.StartsWith("Speed: ")), @"\d+").Value);
			var band = Regex.Matches(screen.First(l => l.StartsWith("Range: ")), @"\d+");
			// The middle of the band uses integer division, so for 20 and 81 it is 50 and taps
			// come at speeds up to 49.
			if (speed < (int.Parse(band[0].Value) + int.Parse(band[1].Value)) / 2)
				GameHost.Command("tap Player", s => { });
			GameHost.Frames(1);
		}
	}

	[Fact]
	public void TenSecondsInTheBandMultiplyThePerfectEffect()
	{
		NewPlayerInGym();
		Unlock("TreadmillButton", "TreadmillButton: Treadmill");
		var state = Start<ActivityPropTreadmill>("TreadmillButton");
		float xp = Stat(StatDataModel.EnumStatsType.XP);
		RunInTheBand(60);
		// Inside the band, 60 frames give about 2 XP.
		Assert.InRange(Stat(StatDataModel.EnumStatsType.XP) - xp, 1.95f, 2.05f);
		RunInTheBand(600);
		xp = Stat(StatDataModel.EnumStatsType.XP);
		RunInTheBand(60);
		// After ten seconds in the band the same 60 frames give about 2.2, which is 2 times the
		// 1.1 multiplier.
		Assert.InRange(Stat(StatDataModel.EnumStatsType.XP) - xp, 2.15f, 2.25f);
		// Tapping at the band's middle has kept the run out of stumbles.
		Assert.Equal(GameStateTreadmill.State.Playing, state.currentState);
	}
}
