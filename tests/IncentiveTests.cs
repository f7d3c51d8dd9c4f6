/*
 * Checks the reward side of the game: the timed free gift and its popup, rewards of each kind,
 * rewarded videos and interstitial counters from the Fyber plugin, the rate-us prompt, the gift
 * choice by food and stamina, and challenges with their rules, claims and saves. BootReturning
 * boots a save once, edits its user data, saves, quits and boots it again, so most tests start as
 * a returning player. State carries over restarts through the save folder, PlayerPrefs and the
 * saved account JSON, which several tests edit between a quit and the next boot.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using FyberPlugin;
using UnityEngine;
using Utils;
using Xunit;
using Kind = IncentivesDataModel.EnumIncentiveType;
using Stat = StatDataModel.EnumStatsType;

public class IncentiveTests
{
	// A returning player past the first-session tutorial, with no gift due yet; setUp edits its
	// user data before the second login. Returns the save folder.
	static string BootReturning(Action<UserDataManager> setUp = null)
	{
		string folder = GameSession.NewFolder();
		GameSession.BootToBedroom(folder);
		UserDataManager data = UserDataManager.Instance;
		// Setting the gift's last opening to now restarts its timer.
		data.SetUserData("CompletedTutorials", "6");
		data.SetUserData("HasFreeGiftOnScreen", false);
		data.SetUserData("ElapsedGiftWasOpenedTime", TimeUtils.Timestamp);
		if (setUp != null)
			setUp(data);
		// The edits are saved before the quit, so the second boot reads them as a returning
		// player's data.
		GameEngine.Instance.SaveSettings();
		GameHost.Frames(10);
		GameSession.Quit();
		GameSession.BootToBedroom(folder);
		return folder;
	}

	static GiftIncentive Gift()
	{
		// Returns null when no GiftIncentive exists, which the tests use to check that no gift was
		// spawned.
		return UnityEngine.Object.FindObjectOfType<GiftIncentive>();
	}

	static void Click(string name)
	{
		// Any error line the command reports fails the test.
		GameHost.Command("click " + name, s => Assert.Fail(s));
	}

	[Fact]
	public void TheGiftComesOnItsTimerOpensOnATapAndItsVideoPaysTheReward()
	{
		// The selfie share is used up for today, so the popup offers the video.
		string folder = BootReturning(data => { data.SetUserData("ShareSelfieCounter", 3); data.SetUserData("ElapsedShareSelfieTime", TimeUtils.Timestamp); });
		// With the gift timer restarted at setup, 60 frames bring no gift.
		GameHost.Frames(60);
		Assert.Null(Gift());

		// Moving the last opening 310 seconds back passes the 300-second wait implied by the later
		// check of 290 to 300 seconds, so a gift appears within 5 seconds.
		UserDataManager.Instance.SetUserData("ElapsedGiftWasOpenedTime", TimeUtils.Timestamp - 310);
		Assert.True(GameHost.RunUntil(() => Gift() != null && Gift().GiftModel.activeSelf, 5));
		Assert.Equal(new[] { 3f, -2f }, new[] { Gift().transform.position.x, Gift().transform.position.z }); // the bedroom spot
		IncentivesDataModel offer = IncentivesManager.Instance.GetRandomIncentiveByCategory(Kind.COINS);
		// The spawned gift's offer is replaced by a coins offer, so the reward can be read from
		// the coin count.
		Gift().DataModel = offer;
		uint coins = InventoryManager.Instance.Coins;

		GameHost.Command("tap Gift", s => Assert.Fail(s));
		Assert.True(GameHost.RunUntil(() => GameHost.Screen().Contains("WatchVideoButton: Watch a video"), 5));
		// The amount is the first number in the popup's Message line.
		int amount = int.Parse(Regex.Match(GameHost.Screen().First(l => l.StartsWith("Message: ")), @"\d+").Value);
		// The amount is drawn from MinAmount up to, but not including, MaxAmount in steps of 5;
		// for 10 and 30 that allows 10, 15, 20 or 25.
		Assert.True(amount >= offer.MinAmount && amount < offer.MaxAmount && amount % 5 == 0, "amount " + amount);
		// With the selfie share used up, the popup offers only the video and has no Claim button.
		Assert.DoesNotContain("ClaimGiftButton: Claim", GameHost.Screen());
		Click("WatchVideoButton");
		// Watching the video pays exactly the shown amount in coins.
		Assert.True(GameHost.RunUntil(() => InventoryManager.Instance.Coins == coins + amount, 10));

		// The next gift waits for its time again.
		Assert.False(IncentivesManager.Instance.HasFreeGiftOnScreen);
		GameHost.Frames(120);
		Assert.Null(Gift());
		// After an opening, the next gift is 290 to 300 seconds away; the range allows for the
		// frames already run.
		Assert.InRange(IncentivesManager.Instance.SecondsUntilNextFreeGift, 290, 300);

		// A gift left on screen at quit is in the bedroom again at the next start.
		IncentivesManager.Instance.HasFreeGiftOnScreen = true;
		// The flag is saved before the quit so that the next boot reads it and spawns the gift
		// again.
		GameEngine.Instance.SaveSettings();
		GameHost.Frames(10);
		GameSession.Quit();
		GameSession.BootToBedroom(folder);
		Assert.True(GameHost.RunUntil(() => Gift() != null && Gift().GiftModel.activeSelf, 5));
	}

	[Fact]
	public void AGymGiftHiddenDuringAnActivityShowsAgainBackInTheGym()
	{
		BootReturning();
		Click("GymButton");
		GameHost.Frames(60);
		// A double-weight-loss gift is created in the gym and shows within 120 frames.
		IncentivesManager.Instance.CreateNewIncentive(Kind.DOUBLE_WEIGHT_LOSS);
		GameHost.Frames(120);
		Assert.True(Gift().GiftModel.activeSelf);
		// Starting an activity shrinks the gift to zero scale without removing it.
		GameEngine.Instance.EventManager.Raise(new GameEvents.ActivityBegins { ItemId = "com.fitthefat2.activity_treadmill" });
		GameHost.Frames(60);
		Assert.Equal(0f, Gift().transform.localScale.x);

		// Entering the gym state again brings the gift back, growing past half scale within 120
		// frames.
		GameStateManager.Instance.ChangeGameState(new GameStateGym());
		GameHost.Frames(120);
		Assert.True(Gift().GiftModel.activeSelf && Gift().transform.localScale.x > 0.5f);
	}

	[Fact]
	public void EveryKindOfRewardIsPaid()
	{
		BootReturning();
		uint coins = InventoryManager.Instance.Coins;
		// LEVELUP rewards are paid in coins too: 20 plus 30 raises coins by exactly 50.
		PlayerManager.Instance.AddReward(Kind.COINS, 20, false);
		PlayerManager.Instance.AddReward(Kind.LEVELUP, 30, false);
		Assert.True(GameHost.RunUntil(() => InventoryManager.Instance.Coins == coins + 50, 10));

		StatsManager.Instance.SetResource(Stat.FOOD, 20f);
		StatsManager.Instance.SetResource(Stat.STAMINA, 20f);
		// Food and stamina rewards add their 30 to the 20 already set, and the range of 49 to 51
		// leaves a point either way.
		PlayerManager.Instance.AddReward(Kind.FOOD, 30, false);
		PlayerManager.Instance.AddReward(Kind.STAMINA, 30, false);
		Assert.InRange(StatsManager.Instance.GetCurrentResource(Stat.FOOD), 49f, 51f);
		Assert.InRange(StatsManager.Instance.GetCurrentResource(Stat.STAMINA), 49f, 51f);

		// Boost rewards are seconds of running time, and the ranges allow up to 10 seconds to
		// pass.
		PlayerManager.Instance.AddReward(Kind.NO_WEIGHT_GAIN, 600, false);
		PlayerManager.Instance.AddReward(Kind.DOUBLE_WEIGHT_LOSS, 900, false);
		Assert.InRange(PowerupItemsManager.Instance.RemainingTimeNoWeightGain, 590, 600);
		Assert.InRange(PowerupItemsManager.Instance.RemainingTimeDoubleWeightLoss, 890, 900);

		// A YOGA reward switches the game into the yoga state.
		PlayerManager.Instance.AddReward(Kind.YOGA, 1, false);
		Assert.True(GameHost.RunUntil(() => GameHost.InState<GameStateYoga>(), 5));
	}

	[Fact]
	public void TheRewardedVideoPaysWhenItEndsOrWithoutOneOnlyWhenAsked()
	{
		BootReturning();
		StatsManager.Instance.SetResource(Stat.FOOD, 20f);
		// A rewarded video pays only when it ends, so food is still about 20 right after the call.
		AdsManager.Instance.ShowRewardedVideo(Kind.FOOD, 30, false, false);
		Assert.InRange(StatsManager.Instance.GetCurrentResource(Stat.FOOD), 19f, 21f);
		// The video that was cached is playing: none is left for the next offers.
		StatsManager.Instance.SetResource(Stat.STAMINA, 20f);
		// A second video request while one plays pays nothing; the call with the extra true
		// argument pays the 30 at once, without a video.
		AdsManager.Instance.ShowRewardedVideo(Kind.STAMINA, 30, false, false);
		Assert.InRange(StatsManager.Instance.GetCurrentResource(Stat.STAMINA), 19f, 21f);
		AdsManager.Instance.ShowRewardedVideo(Kind.STAMINA, 30, false, false, true);
		Assert.InRange(StatsManager.Instance.GetCurrentResource(Stat.STAMINA), 49f, 51f);

		// The food reward arrives when the first video ends, within 2 seconds.
		Assert.True(GameHost.RunUntil(() => StatsManager.Instance.GetCurrentResource(Stat.FOOD) > 49f, 2));
		GameHost.Frames(10);
		// Stamina is still near 50 after the video ends, so the direct payment was not added a
		// second time.
		Assert.InRange(StatsManager.Instance.GetCurrentResource(Stat.STAMINA), 49f, 51f);
	}

	[Fact]
	public void InterstitialsCountDownPerPlacementAreSavedAndSkippedInTutorialsAndAfterRemoveAds()
	{
		int started = 0;
		// Counts the interstitials started through the plugin's static callback; the handler is
		// removed in finally so it does not outlive the test.
		Action<Ad> onStarted = ad => { if (ad.AdFormat == AdFormat.INTERSTITIAL) started++; };
		FyberCallback.AdStarted += onStarted;
		try
		{
			// A new player is in the first-session tutorial: nothing counts.
			GameSession.BootToBedroom(GameSession.NewFolder());
			AdsManager.Instance.ShowInterstitial("ActivityStopped");
			AdsManager.Instance.SaveFrequencies();
			// During the first-session tutorial, the placement's counter is still 3 after a show.
			Assert.Equal(3, UserDataManager.Instance.GetUserData<int>("AdsActivityStopped"));

			string folder = BootReturning();
			// For a returning player each show counts down by one, from 3 to 1, and the gym
			// transition leaves its own counter at 4. Neither has reached zero, so no ad started.
			AdsManager.Instance.ShowInterstitial("ActivityStopped");
			AdsManager.Instance.ShowInterstitial("ActivityStopped");
			Click("GymButton");
			GameHost.Frames(120);
			GameEngine.Instance.SaveSettings();
			Assert.Equal(1, UserDataManager.Instance.GetUserData<int>("AdsActivityStopped"));
			Assert.Equal(4, UserDataManager.Instance.GetUserData<int>("AdsSceneTransition"));
			Assert.Equal(0, started);
			GameHost.Frames(10);
			GameSession.Quit();

			// After the relaunch the saved 1 is read back, so the next show reaches zero, starts
			// one interstitial and resets the counter to 3.
			GameSession.BootToBedroom(folder);
			AdsManager.Instance.ShowInterstitial("ActivityStopped");
			GameHost.Frames(5);
			Assert.Equal(1, started);
			AdsManager.Instance.SaveFrequencies();
			Assert.Equal(3, UserDataManager.Instance.GetUserData<int>("AdsActivityStopped"));

			// Once the remove-ads pack is owned, three more shows, enough to reach zero again,
			// start no ad.
			InventoryManager.Instance.SpecialPackItems.Add("com.fitthefat2.removeads");
			for (int i = 0; i < 3; i++)
				AdsManager.Instance.ShowInterstitial("ActivityStopped");
			GameHost.Frames(5);
			Assert.Equal(1, started);
		}
		finally
		{
			FyberCallback.AdStarted -= onStarted;
		}
	}

	[Fact]
	public void RateUsComesAtTheSessionCountAndItsAnswerIsKept()
	{
		BootReturning(data => data.SetUserData("CurrentRateUsCounter", 4));
		// A saved counter of 4 brings up the rate prompt on this boot.
		Assert.True(GameHost.RunUntil(() => GameHost.Screen().Contains("RateButton: Rate"), 5));
		Click("LaterButton");
		// Later does not mark the prompt as answered.
		Assert.False(IncentivesManager.Instance.RateUsShown);
		Assert.Equal(0, IncentivesManager.Instance.CurrentRateUsCounter); // asked again after another round

		// When the prompt is opened again by hand, Rate marks it answered in RateUsShown.
		IncentivesManager.Instance.ShowRateUs();
		Click("RateButton");
		Assert.True(IncentivesManager.Instance.RateUsShown);
	}

	[Fact]
	public void TheGiftIsChosenByThePetsNeeds()
	{
		GameSession.BootToBedroom(GameSession.NewFolder());
		IncentivesManager gifts = IncentivesManager.Instance;
		GameStateManager.GameState bedroom = GameStateManager.Instance.currentGameState;
		// Sets food and stamina, then draws a gift for the bedroom state.
		Func<float, float, IncentivesDataModel> choose = (food, stamina) =>
		{
			StatsManager.Instance.SetResource(Stat.FOOD, food);
			StatsManager.Instance.SetResource(Stat.STAMINA, stamina);
			return gifts.GetRandomByUserState(bedroom);
		};
		// The lower need decides the place: low food gives the kitchen and low stamina the
		// bedroom. When both are at 20 the bedroom is chosen, and with food lower at 10 the
		// kitchen is.
		Assert.Equal(IncentivesDataModel.EnumPlaceType.KITCHEN, choose(20f, 80f).EPlaceType);
		Assert.Equal(IncentivesDataModel.EnumPlaceType.BEDROOM, choose(80f, 20f).EPlaceType);
		Assert.Equal(IncentivesDataModel.EnumPlaceType.KITCHEN, choose(10f, 20f).EPlaceType);
		Assert.Equal(IncentivesDataModel.EnumPlaceType.BEDROOM, choose(20f, 20f).EPlaceType);
		// Full stamina with food at 80 sends the gift to the gym.
		float full = StatsManager.Instance.GetMaxResourceStorage(Stat.STAMINA);
		Assert.Equal(IncentivesDataModel.EnumPlaceType.GYM, choose(80f, full).EPlaceType);
		// With both needs at 80, the draw still avoids the LEVELUP place.
		Assert.NotEqual(IncentivesDataModel.EnumPlaceType.LEVELUP, choose(80f, 80f).EPlaceType);

		// A boost already running is not offered again.
		PowerupItemsManager.Instance.AppyEffect(PowerupDataModel.EnumPowerupType.NoWeightGain, 600);
		// The draw is random, so ten draws are checked; while no-weight-gain runs, a kitchen gift
		// is always the FOOD kind.
		for (int i = 0; i < 10; i++)
			Assert.Equal(Kind.FOOD, choose(20f, 80f).EIncentiveType);
	}

	[Fact]
	public void ChallengeRulesParseIntoBlocksAndPassWhenEveryBlockHasAPassingRule()
	{
		// A rule is written as attribute:threshold. Here 6 reads as ropeSkipped, and the rule
		// passes from 50 up, 50 included.
		Rule rule = new Rule("6:50");
		Assert.Equal(Rule.EAttribute.ropeSkipped, rule.Attribute);
		Assert.False(rule.Evaluate(49.5f));
		Assert.True(rule.Evaluate(50f));

		// Square brackets make blocks joined by &. The punch event is handled and returns true,
		// but the whole passes only once the streak block passes too.
		BaseInProgress all = new BaseInProgress("[8:30]&[9:2]");
		Assert.True(all.OnBoxingPunchUpdateEvent(new GameEvents.BoxingPunchUpdate { Quantity = 30 }));
		Assert.False(all.Evaluate());
		all.OnBoxingStreakUpdateEvent(new GameEvents.BoxingStreakUpdate { Quantity = 2 });
		Assert.True(all.Evaluate());

		// Inside a block, | joins alternatives. A punch event has no rule here and returns false,
		// while 20 dumbbell reps pass the second rule and with it the block.
		BaseInProgress any = new BaseInProgress("[6:50|7:20]");
		Assert.False(any.OnBoxingPunchUpdateEvent(new GameEvents.BoxingPunchUpdate { Quantity = 99 }));
		any.OnDumbbellsRepMadeUpdateEvent(new GameEvents.DumbbelsRepMade { Quantity = 20 });
		Assert.True(any.Evaluate());
	}

	[Fact]
	public void AChallengeCompletesFromGameEventsAndIsClaimedForItsCoinsAndANewOne()
	{
		BootReturning();
		// The challenge templates sit in the private itemList field of the generic base class and
		// are read through reflection.
		var templates = (System.Collections.Generic.List<ChallengeDataModel>)typeof(DataManagerSingleton<ChallengeManager, ChallengeDataModel>)
			.GetField("itemList", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(ChallengeManager.Instance);
		ChallengeDataModel gifts = templates.First(c => c.Id == "open_gifts_1");
		Challenge.InProgress challenge = new Challenge.InProgress(gifts);
		// Slot 0 gets an open-gifts challenge and slot 1 an earn-coins one, replacing what the
		// boot drew.
		ChallengeManager.Instance.InProgress[0] = challenge;
		Challenge.InProgress earnCoins = new Challenge.InProgress(templates.First(c => c.Id == "earn_coins_1"));
		ChallengeManager.Instance.InProgress[1] = earnCoins;
		int completed = 0;
		// Counts completion events for the slot 0 challenge only.
		GameEngine.Instance.EventManager.AddListener<GameEvents.ChallengeComplete>(e => completed += e.ChallengeInfo == challenge ? 1 : 0);

		// Two gift openings of one each complete it, one is not enough, and exactly one completion
		// event is raised.
		GameEngine.Instance.EventManager.Raise(new GameEvents.IncentiveGiftUpdate { Quantity = 1 });
		Assert.False(challenge.Completed);
		GameEngine.Instance.EventManager.Raise(new GameEvents.IncentiveGiftUpdate { Quantity = 1 });
		Assert.True(challenge.Completed);
		Assert.Equal(1, completed);

		uint coins = InventoryManager.Instance.Coins;
		Click("ChallengesButton");
		Assert.Contains("ClaimButton1: Claim", GameHost.Screen());
		// ClaimButton1 claims slot 0, because the buttons are numbered from 1.
		Click("ClaimButton1");
		Assert.True(GameHost.RunUntil(() => InventoryManager.Instance.Coins == coins + challenge.Reward, 10));
		Assert.Equal(challenge.Reward, earnCoins.CurrentValue); // the coins collected count for the other challenge
		// The claimed slot is refilled with a challenge of another type, and its id is saved to
		// PlayerPrefs at once.
		Challenge.InProgress drawn = (Challenge.InProgress)ChallengeManager.Instance.InProgress[0];
		Assert.NotEqual("open_gifts", drawn.Template.Type);
		Assert.Equal(drawn.Id, PlayerPrefs.GetString("challenge.0Id"));

		// Progress made since the last save is saved at quit.
		GameSession.Quit();
		// The earn-coins progress in slot 1 is written at quit, under keys built from the slot
		// index and the rule position.
		Assert.Equal(earnCoins.Id, PlayerPrefs.GetString("challenge.1Id"));
		Assert.Equal(challenge.Reward, PlayerPrefs.GetFloat("challenge.1Attribute:Value:0"));
	}

	[Fact]
	public void AChallengeIsDismissedOnceADay()
	{
		string folder = BootReturning();
		Click("ChallengesButton");
		// DismissButton1 replaces slot 0 with another challenge.
		string first = ((Challenge.InProgress)ChallengeManager.Instance.InProgress[0]).Id;
		Click("DismissButton1");
		Assert.NotEqual(first, ((Challenge.InProgress)ChallengeManager.Instance.InProgress[0]).Id);
		// Only one dismissal is allowed: the buttons disappear, CanDismissChallenge turns false
		// and a second call returns null.
		Assert.DoesNotContain(GameHost.Screen(), l => l.StartsWith("DismissButton"));
		Assert.True(GameHost.RunUntil(() => !ChallengeManager.Instance.CanDismissChallenge, 5));
		Assert.Null(ChallengeManager.Instance.DismissChallenge(1));
		GameSession.Quit();

		// A day later (the date the backend recorded moved back) the next one may go.
		string account = Directory.GetFiles(Path.Combine(folder, "playfab"), "*.json").Single();
		JsonNode saved = JsonNode.Parse(File.ReadAllText(account));
		saved["ReadOnlyData"]["challengesLastDismissDate"]["Value"] = DateTime.UtcNow.AddHours(-25).ToString("yyyy-MM-ddTHH:mm:ssZ");
		File.WriteAllText(account, saved.ToJsonString());
		GameSession.BootToBedroom(folder);
		// The relaunch reads that date and allows a dismissal again.
		Assert.True(ChallengeManager.Instance.CanDismissChallenge);
		Assert.NotNull(ChallengeManager.Instance.DismissChallenge(1));
	}

	[Fact]
	public void ChallengeSlotsSurviveASaveShorterThanItsTemplateAndNoTemplateLeftToDraw()
	{
		string folder = GameSession.NewFolder();
		GameSession.BootToBedroom(folder);
		GameSession.Quit();
		PlayerPrefs.SetInt("challenge.0NumRulesValues", 0); // saved before its template gained its rule
		GameSession.BootToBedroom(folder);
		Challenge.InProgress claimed = (Challenge.InProgress)ChallengeManager.Instance.InProgress[0];
		// The slot's target is rebuilt from its template, so it matches a freshly made challenge.
		Assert.Equal(new Challenge.InProgress(claimed.Template).TargetValue, claimed.TargetValue);

		// Only the three running templates are left, so a claimed one has no replacement.
		var templates = (System.Collections.Generic.List<ChallengeDataModel>)typeof(DataManagerSingleton<ChallengeManager, ChallengeDataModel>)
			.GetField("itemList", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(ChallengeManager.Instance);
		// Keeps only the templates whose ids are running in a slot.
		templates.RemoveAll(t => !ChallengeManager.Instance.InProgress.Any(p => ((Challenge.InProgress)p).Id == t.Id));
		// Marks slot 0 as completed without any progress, so it can be claimed.
		claimed.Completed = true;
		uint coins = InventoryManager.Instance.Coins;
		Click("ChallengesButton");
		Click("ClaimButton1");
		Assert.True(GameHost.RunUntil(() => InventoryManager.Instance.Coins == coins + claimed.Reward, 10));
		// With nothing left to draw, slot 0 stays null after the claim and no claims remain
		// pending.
		Assert.Null(ChallengeManager.Instance.InProgress[0]);
		Assert.Equal(0, ChallengeManager.Instance.TotalPendingClaims);
		Assert.False(PlayerPrefs.HasKey("challenge.0")); // not restored, to be claimed again, at the next start
	}

	[Fact]
	public void AGiftStandsAtItsSpotWhateverTheDeviceLocale()
	{
		CultureInfo culture = CultureInfo.CurrentCulture;
		// In de-DE the decimal separator is a comma, so the position strings must not be parsed
		// with the current culture; finally restores the culture for the other tests.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try
		{
			BootReturning();
			// The incentive data is replaced by one coins offer whose position strings use dots.
			IncentivesManager.Instance.SetData("[{\"Category\": \"coins\", \"PlaceType\": \"bedroom\", \"MinAmount\": 10, \"MaxAmount\": 30, " +
				"\"ScreenPosition\": [\"x\", \"2.5\", \"y\", \"0\", \"z\", \"-1.5\"], \"SecondaryScreenPosition\": [\"x\", \"6\", \"y\", \"0.5\", \"z\", \"-1\"]}]");
			IncentivesManager.Instance.CreateNewIncentive(Kind.COINS);
			// The gift stands at the first position, x 2.5 and z -1.5, and not at the secondary
			// one.
			Assert.Equal(new[] { 2.5f, -1.5f }, new[] { Gift().transform.position.x, Gift().transform.position.z });
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
		}
	}
}
