/*
 * Each test boots a fresh save folder through GameSession and plays as a user would, sending host
 * commands such as click, tap and wait through GameHost.Command and then checking screen lines,
 * stats, coins, records and the current game state. The helpers build on one another: Click needs
 * a button's screen line to appear before clicking it, Tap adds two frames, and StartGymActivity
 * chains Clicks to buy and open a gym activity. Where no public member exposes the state, the
 * tests read private fields by reflection, such as the punching bag's currentInfo and
 * PlayFabManager's userReadOnlyData. Most checks give GameHost.RunUntil a limit and assert it
 * returned true.
 */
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

	/// <summary>
	/// The button counts as shown when a screen line starts with its name and a colon, such as
	/// "OkButton: OK"; any message the click command reports fails the test.
	/// </summary>
	static void Click(string name)
	{
		Assert.True(GameHost.RunUntil(() => GameHost.Screen().Exists(l => l.StartsWith(name + ":")), 20f), name + " not shown");
		GameHost.Command("click " + name, s => Assert.Fail(s));
		// The result of this wait is ignored, so a button of the same name that stays or shows
		// again right away costs at most the 2 limit instead of failing; this lets several
		// Click("OkButton") calls in a row each press a fresh button.
		GameHost.RunUntil(() => !GameHost.Screen().Exists(l => l.StartsWith(name + ":")), 2f);
	}

	/// <summary>
	/// Two frames cover the finger-down and finger-up frames that UnityHost.Tap describes, so the
	/// tap has landed when this returns.
	/// </summary>
	static void Tap(string name)
	{
		GameHost.Command("tap " + name, s => Assert.Fail(s));
		GameHost.Frames(2);
	}

	/// <summary>
	/// The as-cast gives null while another state, or an activity with another prop type, is
	/// current; Playing relies on that to return false there.
	/// </summary>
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
		// Three OK presses close the first-session tutorial before the bedroom accepts other
		// buttons.
		for (int i = 0; i < 3; i++)
			Click("OkButton");
		Click("GymButton");
		// The first press of an activity button leads to a BuyButton, since Click waits for that
		// line; after the purchase the same button starts the activity.
		Click(button);
		Click("BuyButton");
		Assert.True(GameHost.RunUntil(() => ActivityManager.Instance.GetActivityLevel(itemId) == 1));
		Click(button);
		// Either activity state is accepted, so the helper serves boxing and dumbbells alike.
		Assert.True(GameHost.RunUntil(() => GameStateManager.Instance.currentGameState is GameStateActivity<ActivityPropPunchingBag>
			|| GameStateManager.Instance.currentGameState is GameStateActivity<ActivityPropDumbbell>));
	}

	// The markers the punching bag shows now (its PunchingBagTargetInfo).
	static PunchingBagTargetInfo Markers()
	{
		ActivityPropPunchingBag bag = UnityEngine.Object.FindObjectOfType<ActivityPropPunchingBag>();
		// currentInfo is private, so it is read by reflection; this is the bag FindObjectOfType
		// finds first.
		return (PunchingBagTargetInfo)typeof(ActivityPropPunchingBag).GetField("currentInfo", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(bag);
	}

	static void PunchMarkers()
	{
		Assert.True(GameHost.RunUntil(() => Markers().currentTargets.Exists(t => !t.completed), 5f), "no marker");
		// The list is copied first because tapping a marker may change currentTargets while the
		// loop runs.
		foreach (PunchingBagTarget target in Markers().currentTargets.ToArray())
			GameHost.Command("tap " + target.transform.name, s => Assert.Fail(s));
		GameHost.Frames(1);
	}

	[Fact]
	public void BoxingRoundAfterItsTutorialPaysCoinsAndReturnsToTheGym()
	{
		StartGymActivity("BoxingButton", "com.fitthefat2.activity_boxing");
		// The XP baseline is taken before the tutorial pages, so the +10 checked below is the
		// tutorial's reward.
		float xp = Stat(StatDataModel.EnumStatsType.XP);
		Click("OkButton");
		Assert.True(GameHost.RunUntil(() => GameHost.Screen().Contains("Message: Tap Stop when you want to finish.")));
		GameObject arrow = GameObject.Find("TutorialArrow");
		// Assert.Equal compares the Vector3 values through Equals, not the stub's tolerant ==, so
		// the arrow must sit exactly on the Stop button.
		Assert.Equal(GameObject.Find("StopButton").transform.position, arrow.transform.position);
		Assert.False(Playing<ActivityPropPunchingBag>());
		Click("OkButton");
		Assert.False(arrow.activeSelf);
		Assert.Equal(xp + 10f, Stat(StatDataModel.EnumStatsType.XP), 2);
		Assert.Contains(GameHost.Screen(), l => l.StartsWith("Count: "));
		Assert.True(GameHost.RunUntil(Playing<ActivityPropPunchingBag>, 5f));

		// Every marker is hit in each of the ten rounds, giving the 10 punches, the record of 10
		// and the 100% efficiency checked below.
		for (int punches = 0; punches < 10; punches++)
			PunchMarkers();
		Assert.Contains("Punches: 10 punches", GameHost.Screen());
		uint coins = InventoryManager.Instance.Coins;
		Click("StopButton");
		Assert.True(GameHost.RunUntil(() => GameHost.InState<GameStateGym>()));
		Assert.Equal(10, PlayerManager.Instance.BoxingRecord);
		Assert.Contains(GameHost.Screen(), l => l.Contains("Efficiency 100%. You earned 10 coins"));
		Click("CollectButton");
		// The 10 coins arrive only after CollectButton, so the baseline is read before Stop.
		Assert.True(GameHost.RunUntil(() => InventoryManager.Instance.Coins == coins + 10));
		// Leaving the activity must destroy the bag and all six markers, Target1 to Target6.
		Assert.Null(UnityEngine.Object.FindObjectOfType<ActivityPropPunchingBag>());
		for (int i = 1; i <= 6; i++)
			Assert.Null(GameObject.Find("Target" + i));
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
			// The wait's messages are ignored; one second between taps keeps each rep from being
			// rushed.
			GameHost.Command("wait 1", s => { });
		}
		// Five reps at +0.2 muscle and −0.05 fat expect +1.0 and −0.25, checked to 3 decimals.
		Assert.Equal(muscle + 5 * 0.2f, Stat(StatDataModel.EnumStatsType.MUSCLE), 3);
		Assert.Equal(fat - 5 * 0.05f, Stat(StatDataModel.EnumStatsType.FAT), 3);
		uint coins = InventoryManager.Instance.Coins;

		// With no tap for 10 seconds the input timeout must end the set on its own.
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
		// A new player can play yoga, which the last assertions expect to turn false once the
		// session is recorded.
		Assert.True(PlayerManager.Instance.CanPlayYoga);
		StatsManager.Instance.SetResource(StatDataModel.EnumStatsType.STAMINA, 50f);
		// The yoga reward, not a button, opens GameStateYoga here; stamina was set to 50 just
		// before so that it starts short of full.
		PlayerManager.Instance.AddReward(IncentivesDataModel.EnumIncentiveType.YOGA, 1, false);
		Assert.True(GameHost.RunUntil(() => GameHost.InState<GameStateYoga>()));
		Click("OkButton");
		Click("OkButton");
		Assert.True(GameHost.RunUntil(Playing<ActivityPropYogaMat>, 5f));
		Assert.Contains("StopButton: Stop", GameHost.Screen());

		// A tap on the left of the screen leans the pet right, one on the right leans it left.
		float lean = Player.Instance.animator.GetFloat(AnimationConstants.Parameters.ActivitySpeed);
		Tap("LeftHand");
		Assert.InRange(Player.Instance.animator.GetFloat(AnimationConstants.Parameters.ActivitySpeed) - lean, 0.1f, 0.3f);
		lean = Player.Instance.animator.GetFloat(AnimationConstants.Parameters.ActivitySpeed);
		Tap("RightHand");
		Assert.InRange(lean - Player.Instance.animator.GetFloat(AnimationConstants.Parameters.ActivitySpeed), 0.1f, 0.3f);

		// Left alone, the lean drifts to an edge: one fall each fall timeout (1.5 s) there.
		int falls = -1;
		// falls starts at −1, so if YogaFinished never fires the range check below fails.
		GameEngine.Instance.EventManager.AddListener<GameEvents.YogaFinished>(e => falls = e.TimesFallen);
		GameHost.Command("wait 15", s => { });
		StatsManager.Instance.SetResource(StatDataModel.EnumStatsType.STAMINA, 100f);
		Assert.True(GameHost.RunUntil(() => GameHost.InState<GameStateBedroom>(), 10f));
		Assert.True(StatsManager.Instance.IsFullResource(StatDataModel.EnumStatsType.STAMINA));
		// 15 seconds at a 1.5 s fall timeout allow up to 10 falls; the range 2 to 8 leaves room
		// for time spent leaning back from an edge.
		Assert.InRange(falls, 2, 8);
		// The session date is written to PlayFab read-only data, which is what makes CanPlayYoga
		// false afterwards.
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
		// The XP baseline is taken after the first tutorial paid its reward, so an unchanged value
		// below shows a replay pays nothing.
		float xp = Stat(StatDataModel.EnumStatsType.XP);

		Click("TutorialButton");
		Assert.True(GameHost.RunUntil(() => GameHost.Screen().Contains("Message: Tap the targets on the bag before they disappear.")));
		// No markers may be up while the replayed tutorial shows.
		Assert.Empty(Markers().currentTargets);
		Click("OkButton");
		Click("OkButton");
		Assert.True(GameHost.RunUntil(Playing<ActivityPropPunchingBag>, 5f));
		Assert.Equal(xp, Stat(StatDataModel.EnumStatsType.XP), 2);

		Click("StopButton");
		Assert.True(GameHost.RunUntil(() => GameHost.InState<GameStateGym>()));
		// The HUD's Stop button must be gone once the gym is back.
		Assert.DoesNotContain("StopButton: Stop", GameHost.Screen());
	}

	[Fact]
	public void PunchesApplyTheirRatingsEffectStreaksMultiplyAndExpiredOrMissedMarkersFail()
	{
		StartGymActivity("BoxingButton", "com.fitthefat2.activity_boxing");
		Click("OkButton");
		Click("OkButton");
		Assert.True(GameHost.RunUntil(Playing<ActivityPropPunchingBag>, 5f));
		int streaks = 0;
		// streaks sums the Quantity of every BoxingStreakUpdate event from here on.
		GameEngine.Instance.EventManager.AddListener<GameEvents.BoxingStreakUpdate>(e => streaks += e.Quantity);
		float xp = Stat(StatDataModel.EnumStatsType.XP), stamina = Stat(StatDataModel.EnumStatsType.STAMINA);
		for (int punches = 0; punches < 4; punches++)
			PunchMarkers();
		// Four hits at 3 XP and 1 stamina each give +12 XP and −4 stamina, with no streak yet.
		Assert.Equal(xp + 4 * 3f, Stat(StatDataModel.EnumStatsType.XP), 3);
		Assert.Equal(stamina - 4f, Stat(StatDataModel.EnumStatsType.STAMINA), 3);
		Assert.Equal(0, streaks);

		// The fifth punch is a streak; a late one (under half the marker's time left) is only Good.
		float fat = Stat(StatDataModel.EnumStatsType.FAT);
		// Waiting until under 40% of the marker's time is left keeps the punch clearly past the
		// halfway point, so it rates Good.
		Assert.True(GameHost.RunUntil(() => Markers().currentTargets.Count > 0 && Markers().currentTime < Markers().totalTime * 0.4f, 5f));
		PunchMarkers();
		Assert.Equal(1, streaks);
		// The Good punch's 0.1 fat loss times the streak's 1.1 expects −0.11.
		Assert.Equal(fat - 0.1f * 1.1f, Stat(StatDataModel.EnumStatsType.FAT), 3);

		// A marker left to expire applies the Fail effect; play resumes after the fail animation.
		stamina = Stat(StatDataModel.EnumStatsType.STAMINA);
		Assert.True(GameHost.RunUntil(() => Activity<ActivityPropPunchingBag>().currentState == GameStateActivity<ActivityPropPunchingBag>.State.Failure, 5f));
		// The Fail effect costs 2 stamina.
		Assert.Equal(stamina - 2f, Stat(StatDataModel.EnumStatsType.STAMINA), 3);
		Assert.True(GameHost.RunUntil(Playing<ActivityPropPunchingBag>, 5f));

		// Tapping the bag beside the markers is a miss and fails too; the streak starts again.
		Assert.True(GameHost.RunUntil(() => Markers().currentTargets.Count > 0, 5f));
		string marker = Markers().currentTargets[0].transform.name;
		// The tap goes to Target6 when the marker is Target1, otherwise to Target1, which is meant
		// to hit the bag beside the marker; the failure is expected within 1.
		GameHost.Command("tap " + (marker == "Target1" ? "Target6" : "Target1"), s => Assert.Fail(s));
		Assert.True(GameHost.RunUntil(() => Activity<ActivityPropPunchingBag>().currentState == GameStateActivity<ActivityPropPunchingBag>.State.Failure, 1f));
		Assert.True(GameHost.RunUntil(Playing<ActivityPropPunchingBag>, 5f));
		xp = Stat(StatDataModel.EnumStatsType.XP);
		PunchMarkers();
		Assert.Equal(xp + 3f, Stat(StatDataModel.EnumStatsType.XP), 3);
		// One more hit gives the plain +3 XP, and the streak count stays at 1, so the miss
		// restarted the streak.
		Assert.Equal(1, streaks);
	}

	[Fact]
	public void MarkersKeepATimeLimitThroughALongPunchStreak()
	{
		StartGymActivity("BoxingButton", "com.fitthefat2.activity_boxing");
		Click("OkButton");
		Click("OkButton");
		Assert.True(GameHost.RunUntil(Playing<ActivityPropPunchingBag>, 5f));
		for (int punches = 0; punches < 64; punches++)
		{
			// Stamina is refilled before each round so that 64 rounds never run it out.
			StatsManager.Instance.SetResource(StatDataModel.EnumStatsType.STAMINA, 100f);
			PunchMarkers();
		}
		Assert.Contains("Punches: 64 punches", GameHost.Screen());
		// At streak 16 a marker left alone still expires: a fail.
		Assert.True(GameHost.RunUntil(() => Activity<ActivityPropPunchingBag>().currentState == GameStateActivity<ActivityPropPunchingBag>.State.Failure, 2f));
	}

	[Fact]
	public void RushedCurlsAreMistakesUntilTheSetFailsAndStreaksMultiplyReps()
	{
		StartGymActivity("DumbbellsButton", "com.fitthefat2.activity_dumbbells");
		Assert.True(GameHost.RunUntil(Playing<ActivityPropDumbbell>, 5f));
		float stamina = Stat(StatDataModel.EnumStatsType.STAMINA);
		for (int tap = 0; tap < 3; tap++)
			Tap("Dumbbells(Clone)");
		// Three rushed taps, two frames apart, cost 1.5, 1 and 1 stamina, 3.5 in all, and the set
		// goes on.
		Assert.Equal(stamina - 1.5f - 1f - 1f, Stat(StatDataModel.EnumStatsType.STAMINA), 3);
		Assert.True(Playing<ActivityPropDumbbell>());
		Tap("Dumbbells(Clone)");
		// The fourth rushed tap costs 2 more, 5.5 in all, and fails the set.
		Assert.Equal(stamina - 1.5f - 2f - 2f, Stat(StatDataModel.EnumStatsType.STAMINA), 3);
		Assert.Equal(GameStateActivity<ActivityPropDumbbell>.State.Failure, Activity<ActivityPropDumbbell>().currentState);

		// The drop restarts the set through a new countdown; the tenth rep in a row is a streak.
		Assert.True(GameHost.RunUntil(() => GameHost.Screen().Exists(l => l.StartsWith("Count: ")), 5f));
		Assert.True(GameHost.RunUntil(Playing<ActivityPropDumbbell>, 10f));
		float muscle = 0f;
		for (int rep = 0; rep < 10; rep++)
		{
			// The baseline is re-read before each rep, so the final check covers only the tenth
			// rep.
			muscle = Stat(StatDataModel.EnumStatsType.MUSCLE);
			GameHost.Command("tap Dumbbells(Clone)", s => Assert.Fail(s));
			GameHost.Command("wait 0.9", s => { });
		}
		// The tenth rep in a row is the streak: 0.2 muscle times 1.1, expected +0.22.
		Assert.Equal(muscle + 0.2f * 1.1f, Stat(StatDataModel.EnumStatsType.MUSCLE), 3);
	}

	[Fact]
	public void YogaIsOfferedAndPlayedOnceADay()
	{
		GameSession.BootToBedroom(GameSession.NewFolder());
		Assert.True(PlayerManager.Instance.CanPlayYoga);
		// Finishing a session must end the day's yoga without any play.
		PlayFabManager.Instance.FinishYogaSession();
		Assert.True(GameHost.RunUntil(() => !PlayerManager.Instance.CanPlayYoga));
		StatsManager.Instance.SetResource(StatDataModel.EnumStatsType.STAMINA, 5f);
		// Low stamina is set first; over 30 random picks none may fall in the yoga category once
		// the day's session is done.
		for (int i = 0; i < 30; i++)
			Assert.NotEqual("yoga", IncentivesManager.Instance.GetRandomByUserState(GameStateManager.Instance.currentGameState).Category);

		// userReadOnlyData is private, so the test edits the stored date by reflection, in the
		// round-trip "o" format.
		var readOnly = (Dictionary<string, PlayFab.ClientModels.UserDataRecord>)typeof(PlayFabManager).GetField("userReadOnlyData", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(PlayFabManager.Instance);
		// 23 hours ago still blocks yoga and 25 hours ago allows it, so the limit lies between the
		// two rather than at a calendar day.
		readOnly["LastYogaSessionDate"].Value = DateTime.UtcNow.AddHours(-23).ToString("o");
		Assert.False(PlayerManager.Instance.CanPlayYoga);
		readOnly["LastYogaSessionDate"].Value = DateTime.UtcNow.AddHours(-25).ToString("o");
		Assert.True(PlayerManager.Instance.CanPlayYoga);
	}

	[Fact]
	public void TutorialStatsRaiseStatsAndPayCoins()
	{
		GameSession.BootToBedroom(GameSession.NewFolder());
		float stamina = Stat(StatDataModel.EnumStatsType.STAMINA);
		uint coins = InventoryManager.Instance.Coins;
		// Stats pairs a resource name with an expression; ApplyStats(1.5) turns "5 * 2" into 10 ×
		// 1.5 = 15 stamina.
		new TutorialDataModel("{\"Stats\": [\"stamina\", \"5 * 2\", \"coins\", \"7\"]}").ApplyStats(1.5f);
		Assert.Equal(stamina + 15f, Stat(StatDataModel.EnumStatsType.STAMINA), 2);
		// Coins grow by 7, not 10.5, so the factor is not applied to the coins entry.
		Assert.True(GameHost.RunUntil(() => InventoryManager.Instance.Coins == coins + 7));
	}

	[Fact]
	public void StoppingWhileTheDumbbellsDropEndsTheActivity()
	{
		StartGymActivity("DumbbellsButton", "com.fitthefat2.activity_dumbbells");
		Assert.True(GameHost.RunUntil(Playing<ActivityPropDumbbell>, 5f));
		for (int tap = 0; tap < 4; tap++)
			Tap("Dumbbells(Clone)");
		// Four rushed taps fail the set, as in the rushed-curls test; 20 frames later the
		// dumbbells are still dropping when Stop is pressed.
		GameHost.Frames(20);
		Click("StopButton");
		Assert.True(GameHost.RunUntil(() => GameHost.InState<GameStateGym>(), 10f));
		// After 300 more frames the player must still be in the gym, so the drop's restart of the
		// set does not bring the activity back.
		GameHost.Frames(300);
		Assert.True(GameHost.InState<GameStateGym>());
	}
}
