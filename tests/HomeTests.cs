/*
 * Drives the game through GameHost commands and frame steps, and checks the home screens by their
 * screen text, animator states, stats and scene objects. Most tests start from Home, which boots a
 * save folder into the bedroom, waits for the bed and clears tutorial messages. Tests that sleep
 * by tapping the bed tap it once first, because that first tap only runs the sleep tutorial. Stats
 * are forced through StatsManager.SetResource, and timers through Timers fields, PlayerPrefs and
 * reflection, so each check runs against known numbers instead of waiting real hours.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The home jobs: bedroom, bed, sleep, cheat meal, power-ups, touch reactions, kitchen and eating.
public class HomeTests
{
	/// <summary>
	/// Boots a save folder from GameSession.NewFolder into the bedroom, waits for the Bed object
	/// and clears any messages, which leaves the pet ready for input.
	/// </summary>
	static void Home()
	{
		GameSession.BootToBedroom(GameSession.NewFolder());
		RunUntil(() => GameObject.Find("Bed") != null, "the bed");
		CloseMessages();
	}

	/// <summary>
	/// Loops at most 20 times, running 30 frames each pass, while a tutorial runs or an OK button
	/// is on screen, and clicks OK whenever it is shown. The cap stops a tutorial that never ends
	/// from hanging the test; the assertions after the call then catch it.
	/// </summary>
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
		// Any line the command reports through the callback fails the test, with that line as the
		// message.
		GameHost.Command(command, line => Assert.Fail(line));
	}

	static bool InBaseState(string name)
	{
		// Reads layer 0 of the pet's animator, its base layer, and compares the current state by
		// name.
		return Player.Instance.animator.GetCurrentAnimatorStateInfo(0).IsName(name);
	}

	static float Stat(StatDataModel.EnumStatsType type)
	{
		return StatsManager.Instance.GetCurrentResource(type);
	}

	static void RunUntil(Func<bool> condition, string what, float seconds = 20f)
	{
		// GameHost.RunUntil reports whether the condition came true within the given seconds, 20
		// by default; what names the wait in the failure message.
		Assert.True(GameHost.RunUntil(condition, seconds), what);
	}

	[Fact]
	public void TheBedroomIsEnteredFromTheGameStatesHudWithTheBedOfTheSleepLevel()
	{
		Home();
		// The bedroom is entered from the gym's HUD, because the bedroom's own HUD has no Bedroom
		// button, as the last checks show.
		Input("click GymButton");
		RunUntil(() => GameHost.InState<GameStateGym>() && GameHost.Screen().Contains("BedroomButton: Bedroom"), "gym");
		Input("click BedroomButton");
		RunUntil(() => GameHost.InState<GameStateBedroom>() && GameObject.Find("BedProp(Clone)") != null, "bedroom with its bed");

		// The spawned bed prop must carry the item id of the sleep level's bed, which for a new
		// save is prop_bed_1.
		Assert.Equal("prop_bed_1", GameObject.Find("BedProp(Clone)").GetComponent<ActivityProp>().DataModel.ItemId);
		Assert.Contains("KitchenButton: Kitchen", GameHost.Screen());
		Assert.Contains("InventoryButton: Inventory", GameHost.Screen());
		Assert.DoesNotContain("BedroomButton: Bedroom", GameHost.Screen());
		// The Main music must be playing in the bedroom; the Sound components are searched under
		// the SoundManager.
		Assert.Contains(SoundManager.Instance.GetComponentsInChildren<Sound>(), sound => sound.name == "Music/Main" && sound.IsPlaying);
	}

	[Fact]
	public void TappingTheBedStartsTheSleepTutorialThenReactsToFullStaminaOrSleeps()
	{
		Home();
		// The first tap on the bed starts the sleep tutorial instead of sleeping, and the tutorial
		// only counts as finished once its messages are closed.
		Input("tap Bed");
		GameHost.Frames(5);
		Assert.True(TutorialManager.Instance.CurrentTutorial != null && !TutorialManager.Instance.IsSleepTutorialFinished());
		CloseMessages();
		Assert.True(TutorialManager.Instance.IsSleepTutorialFinished());

		StatsManager.Instance.SetResource(StatDataModel.EnumStatsType.STAMINA, 100f);
		Input("tap Bed");
		GameHost.Frames(3);
		// At 100 stamina the tap plays Stamina Full, moves the stamina bar away from scale one and
		// stays in the bedroom.
		Assert.True(InBaseState("Stamina Full"));
		Assert.NotEqual(Vector3.one, GameObject.Find("Stamina").transform.localScale);
		Assert.True(GameHost.InState<GameStateBedroom>());

		StatsManager.Instance.SetResource(StatDataModel.EnumStatsType.STAMINA, 50f);
		GameHost.Frames(150);
		Input("tap Bed");
		// Below full stamina the same tap leads into GameStateSleep.
		RunUntil(() => GameHost.InState<GameStateSleep>(), "sleep");
	}

	[Fact]
	public void SleepRefillsStaminaWakesOnATapAndResumesAfterARelaunchWithTheTimeAway()
	{
		// The folder is kept so that the same save can be booted again after each quit.
		string folder = GameSession.NewFolder();
		GameSession.BootToBedroom(folder);
		RunUntil(() => GameObject.Find("Bed") != null, "the bed");
		CloseMessages();
		Input("tap Bed");
		GameHost.Frames(5);
		CloseMessages();
		StatsManager.Instance.SetResource(StatDataModel.EnumStatsType.STAMINA, 20f);
		Input("tap Bed");
		// Waiting for Jump to Bed and then for Sleeping checks their order, since a missed first
		// state fails its own wait.
		RunUntil(() => InBaseState("Jump to Bed"), "the jump to bed");
		RunUntil(() => InBaseState("Sleeping"), "asleep");
		Assert.True(PlayerManager.Instance.IsSleeping);
		// The rest timer restarts when sleep begins, so fewer than 60 seconds have passed on it.
		Assert.True(Timers.ElapsedRestTime < 60);
		float stamina = Stat(StatDataModel.EnumStatsType.STAMINA);
		GameHost.Frames(60);
		// Over 60 frames asleep, stamina must rise by 0.7 to 1.
		Assert.InRange(Stat(StatDataModel.EnumStatsType.STAMINA) - stamina, 0.7f, 1f);

		// Half a minute away asleep restores at the bed's rate too.
		GameSession.Quit();
		// SuspendTime is written as a UTC time 30 seconds in the past, which the relaunch reads as
		// half a minute spent away asleep.
		PlayerPrefs.SetString("SuspendTime", DateTime.UtcNow.AddSeconds(-30).ToString());
		GameSession.BootToBedroom(folder);
		RunUntil(() => GameHost.InState<GameStateSleep>() && InBaseState("Sleeping"), "asleep after the relaunch");
		// Stamina was about 21 before the quit, so the range of 40 to 52 allows about 19 to 31
		// points for the 30 seconds away.
		Assert.InRange(Stat(StatDataModel.EnumStatsType.STAMINA), 40f, 52f);
		// Taps are held back until the loading screen no longer claims a touch at screen point
		// zero.
		RunUntil(() => !UI.GUIManager.Instance.TouchHUD(Vector3.zero), "the loading screen gone");
		// A tap on the belly wakes the pet into Idle in the bedroom.
		Input("tap PlayerBelly");
		RunUntil(() => GameHost.InState<GameStateBedroom>() && InBaseState("Idle"), "awake in the bedroom");
		Assert.False(PlayerManager.Instance.IsSleeping);

		// Time away that fills stamina wakes the pet at the relaunch, and the bed's rate ends with the sleep.
		Input("tap Bed");
		RunUntil(() => InBaseState("Sleeping"), "asleep again");
		GameSession.Quit();
		// This time three hours away are written, enough to fill stamina, so the relaunch lands
		// awake in the bedroom and not in the sleep state.
		PlayerPrefs.SetString("SuspendTime", DateTime.UtcNow.AddHours(-3).ToString());
		GameSession.BootToBedroom(folder);
		RunUntil(() => GameHost.InState<GameStateBedroom>() && InBaseState("Idle"), "awake after the relaunch");
		Assert.False(PlayerManager.Instance.IsSleeping);
		StatsManager.Instance.SetResource(StatDataModel.EnumStatsType.STAMINA, 50f);
		GameHost.Frames(60);
		// With the pet awake, 60 frames at 50 stamina add at most 0.1, so the bed's refill rate
		// did not stay on after waking.
		Assert.InRange(Stat(StatDataModel.EnumStatsType.STAMINA), 50f, 50.1f);
	}

	[Fact]
	public void WakingTurnsTheLightsBackOnAndTheBedroomAfterSleepEndsItsCheatMeal()
	{
		Home();
		Input("tap Bed");
		GameHost.Frames(5);
		CloseMessages();
		StatsManager.Instance.SetResource(StatDataModel.EnumStatsType.STAMINA, 50f);
		Input("tap Bed");
		RunUntil(() => InBaseState("Sleeping"), "asleep");
		// The bed's renderer is kept so its material can be read both before and after waking.
		Renderer bed = GameObject.Find("Bed").GetComponent<Renderer>();
		Input("tap LightSwitch");
		GameHost.Frames(2);
		// Switching the light off while asleep gives the bed the BedroomNight material.
		Assert.Equal("BedroomNight", bed.sharedMaterial.name);
		Input("tap Bed");
		GameHost.Frames(2);
		// Low food and an alone date 13 hours back are set after the waking tap but before the
		// bedroom state returns, so that return starts the cheat meal.
		StatsManager.Instance.SetResource(StatDataModel.EnumStatsType.FOOD, 10f);
		Timers._lastAloneDate = DateTime.Now.AddHours(-13);
		RunUntil(() => GameHost.InState<GameStateBedroom>(), "awake");
		// Waking puts BedroomDay back on the same renderer.
		Assert.Equal("BedroomDay", bed.sharedMaterial.name);
		RunUntil(() => InBaseState("Cheat Meal"), "the cheat meal");
		RunUntil(() => InBaseState("Cheat Meal End"), "the end of the meal");
	}

	[Fact]
	public void ABedBoughtTwiceInARowReplacesTheBedInTheRoom()
	{
		Home();
		// Two BedBought events in a row must leave one new bed, and the old one is destroyed.
		// Unity's overloaded == reports a destroyed object as null even though the reference is
		// kept.
		GameObject old = GameObject.Find("BedProp(Clone)");
		GameEngine.Instance.EventManager.Raise(new GameEvents.BedBought());
		GameEngine.Instance.EventManager.Raise(new GameEvents.BedBought());
		RunUntil(() => GameObject.Find("BedProp(Clone)") != null, "the new bed", 5f);
		Assert.True(old == null);
	}

	[Fact]
	public void TheMusicFadedOutForAnotherStopsPlaying()
	{
		Home();
		// Switching to the Box music fades Main out, and after 90 frames no AudioSource may still
		// play a clip named Main.
		SoundManager.Instance.PlayMusic(SoundManager.Music.Box);
		GameHost.Frames(90);
		Assert.DoesNotContain(SoundManager.Instance.GetComponentsInChildren<AudioSource>(), source => source.isPlaying && source.clip.name == "Main");
	}

	[Fact]
	public void SleepIsRefusedWithFullStaminaAndEndsByItselfWhenStaminaFills()
	{
		Home();
		// StartSleepActivity is called on the current state cast to GameStateBedroom, and the cast
		// throws if the game is in another state. At 100 stamina it leads to Refuse to Sleep and
		// back to the bedroom without sleeping.
		StatsManager.Instance.SetResource(StatDataModel.EnumStatsType.STAMINA, 100f);
		((GameStateBedroom)GameStateManager.Instance.currentGameState).StartSleepActivity();
		RunUntil(() => InBaseState("Refuse to Sleep"), "the refusal");
		RunUntil(() => GameHost.InState<GameStateBedroom>(), "back in the bedroom");
		Assert.False(PlayerManager.Instance.IsSleeping);

		// At 99.5 the pet does fall asleep, and the sleep ends by itself once stamina is full,
		// with no tap.
		StatsManager.Instance.SetResource(StatDataModel.EnumStatsType.STAMINA, 99.5f);
		((GameStateBedroom)GameStateManager.Instance.currentGameState).StartSleepActivity();
		RunUntil(() => InBaseState("Sleeping"), "asleep");
		RunUntil(() => GameHost.InState<GameStateBedroom>(), "awake with full stamina");
		Assert.False(PlayerManager.Instance.IsSleeping);
	}

	[Fact]
	public void TheCheatMealPlaysAfterTheAloneTimeWithLowFoodBiteByBiteUntilFoodIsAboveTheLimit()
	{
		Home();
		// The meal needs food at 10 and an alone date 13 hours back; fat is read now so its gain
		// per bite can be checked at the end.
		StatsManager.Instance.SetResource(StatDataModel.EnumStatsType.FOOD, 10f);
		float fat = Stat(StatDataModel.EnumStatsType.FAT);
		Timers._lastAloneDate = DateTime.Now.AddHours(-13);
		// The meal starts on entering the bedroom, so the test goes to the gym and back.
		Input("click GymButton");
		RunUntil(() => GameHost.InState<GameStateGym>() && GameHost.Screen().Contains("BedroomButton: Bedroom"), "gym");
		Input("click BedroomButton");
		RunUntil(() => InBaseState("Cheat Meal"), "the cheat meal");
		// The hamburger is the single child placed under the right-hand bone while the pet eats.
		Transform hand;
		Player.Instance.TryGetBone(HumanBodyBones.RightHand, out hand);
		RunUntil(() => hand.childCount == 1, "the hamburger in hand");
		RunUntil(() => Stat(StatDataModel.EnumStatsType.FOOD) > 10.5f, "the first bite");
		// One bite adds 5 food, so 10 becomes about 15.
		Assert.InRange(Stat(StatDataModel.EnumStatsType.FOOD), 14.9f, 15.1f);
		RunUntil(() => InBaseState("Cheat Meal End"), "the end of the meal");
		GameHost.Frames(30);
		// Thirty frames after the meal ends, the hamburger is gone from the hand.
		Assert.Equal(0, hand.childCount);
		// Bites are counted back from the food gained, at 5 per bite; for example, food at 25
		// gives (25 - 10) / 5 = 3 bites.
		float bites = (float)Math.Round((Stat(StatDataModel.EnumStatsType.FOOD) - 10f) / 5f);
		// Bite counts are whole numbers, so the range of 21 to 30 accepts 3 or 4 bites (food at 25
		// or 30), which means the meal stops once food has passed its limit.
		Assert.InRange(bites * 5f + 10f, 21f, 30f);
		// Each bite adds 0.5 fat, so 3 bites must give fat plus 1.5, compared to three decimal
		// places.
		Assert.Equal(fat + bites * 0.5f, Stat(StatDataModel.EnumStatsType.FAT), 3);
	}

	[Fact]
	public void TheCheatMealNeedsBothTheAloneTimeAndLowFoodAndATapInterruptsIt()
	{
		Home();
		// Goes to the gym and back to the bedroom, waits 5 frames and reports whether the cheat
		// meal started on arrival.
		Func<bool> meal = () =>
		{
			Input("click GymButton");
			RunUntil(() => GameHost.InState<GameStateGym>(), "gym");
			Input("click BedroomButton");
			RunUntil(() => GameObject.Find("Bed") != null, "the bed");
			GameHost.Frames(5);
			return InBaseState("Cheat Meal");
		};
		StatsManager.Instance.SetResource(StatDataModel.EnumStatsType.FOOD, 10f);
		// Eleven hours alone is too short, even with food at 10.
		Timers._lastAloneDate = DateTime.Now.AddHours(-11);
		Assert.False(meal());
		// Thirteen hours alone with food at 30 does not start the meal either, because there is
		// too much food.
		StatsManager.Instance.SetResource(StatDataModel.EnumStatsType.FOOD, 30f);
		Timers._lastAloneDate = DateTime.Now.AddHours(-13);
		Assert.False(meal());
		// Food back at 10, with the 13-hour date still set from before, starts the meal. The
		// no-weight-gain power-up runs for 3600 seconds, so the bites add no fat.
		StatsManager.Instance.SetResource(StatDataModel.EnumStatsType.FOOD, 10f);
		PowerupItemsManager.Instance.AppyEffect(PowerupDataModel.EnumPowerupType.NoWeightGain, 3600);
		float fat = Stat(StatDataModel.EnumStatsType.FAT);
		Assert.True(meal());
		RunUntil(() => Stat(StatDataModel.EnumStatsType.FOOD) > 14f, "a bite");
		float food = Stat(StatDataModel.EnumStatsType.FOOD);
		// A tap on the bed during the meal jumps to Cheat Meal End within 3 frames.
		Input("tap Bed");
		GameHost.Frames(3);
		Assert.True(InBaseState("Cheat Meal End"));
		GameHost.Frames(240);
		Assert.Equal(fat, Stat(StatDataModel.EnumStatsType.FAT));
		// After 240 more frames, food is at most 0.1 below its level after the last bite, so no
		// further bite was eaten.
		Assert.InRange(Stat(StatDataModel.EnumStatsType.FOOD), food - 0.1f, food);
	}

	[Fact]
	public void APowerupChosenInTheInventoryIsDrunkAppliedAndConsumed()
	{
		Home();
		// Stamina is lowered to 30 so the refill has room to fill.
		StatsManager.Instance.SetResource(StatDataModel.EnumStatsType.STAMINA, 30f);
		Input("click InventoryButton");
		GameHost.Frames(2);
		// The inventory lists the stamina refill first, with one in stock.
		Assert.Contains("Item1: Energy refill 1X x1", GameHost.Screen());
		Input("click Item1");
		RunUntil(() => InBaseState("Drink Powerup"), "drinking");
		// The inventory closes while the pet drinks and opens again afterwards.
		Assert.False(UI.GUIManager.Instance.IsInventoryShown());
		// After use, the food refill moves up to Item1 and is not also shown as Item2, so the list
		// lost exactly the used entry.
		RunUntil(() => GameHost.Screen().Contains("Item1: Food refill 1X x1"), "the inventory again");
		Assert.Equal(100f, Stat(StatDataModel.EnumStatsType.STAMINA));
		// The used power-up is removed from the dictionary, not left in it with a zero count.
		Assert.DoesNotContain(InventoryManager.Instance.PowerupItemsDictionary.Keys, powerup => powerup.ItemId == "com.fitthefat2.stamina1");
		Assert.DoesNotContain("Item2: Food refill 1X x1", GameHost.Screen());
	}

	[Fact]
	public void TouchingThePetPlaysTheReactionOfThePartOrTheConfusedOneAndEachEnds()
	{
		Home();
		// LastChangeDate is set through reflection to ten seconds ago, so the bedroom counts as
		// entered earlier by the time the touches come.
		typeof(GameStateManager).GetProperty("LastChangeDate").SetValue(GameStateManager.Instance, DateTime.Now.AddSeconds(-10));
		// The test treats IsPlayingReaction(-1) as the check for any reaction, and here waits
		// until the reactions from the boot have finished.
		RunUntil(() => !Player.Instance.IsPlayingReaction(-1), "no reaction");
		Input("tap PlayerHead");
		GameHost.Frames(2);
		Assert.True(Player.Instance.IsPlayingReaction(2));
		RunUntil(() => !Player.Instance.IsPlayingReaction(-1), "the reaction ends");
		// A tap on an empty bedroom spot, not on the pet, plays the ScratchHead reaction.
		Input("tap BedroomSpot");
		GameHost.Frames(2);
		Assert.True(Player.Instance.IsPlayingReaction(AnimationConstants.Reaction.ScratchHead));
	}

	[Fact]
	public void TheKitchenHandsOverToEatingAndTheFoodOnThePlateIsEaten()
	{
		Home();
		Input("click KitchenButton");
		RunUntil(() => GameHost.InState<GameStateKitchen>() && UnityEngine.SceneManagement.SceneManager.GetSceneByName("Kitchen").isLoaded, "the kitchen");
		// What the kitchen scene holds: its position marker, the plate and a food button.
		new GameObject("PositionInkitchen").tag = "PositionInkitchen";
		new GameObject("Plate").tag = "FoodPlacer";
		new GameObject("Cup").tag = "DrinksPlacer";
		// The GenerateFood button sits on an object named by a Shop/Food path ending in Apple, and
		// the apple is what the later checks find eaten.
		GenerateFood button = new GameObject("Shop/Food/Apple").AddComponent<GenerateFood>();
		// With a plate and a food button in place, the kitchen hands over to GameStateEatandDrink
		// and spawns the eat table.
		RunUntil(() => GameHost.InState<GameStateEatandDrink>() && GameObject.Find("EatTable(Clone)") != null, "eating");
		int fed = 0;
		// Counts FoodEaten events so the test can wait for exactly one.
		GameEngine.Instance.EventManager.AddListener<GameEvents.FoodEaten>(e => fed++);
		float food = Stat(StatDataModel.EnumStatsType.FOOD), fat = Stat(StatDataModel.EnumStatsType.FAT);
		button.PlaceFood();
		// PlaceFood is called twice, and the checks below still expect one FoodEaten event and an
		// apple count of 2.
		button.PlaceFood();
		RunUntil(() => InBaseState("Reach For Food"), "reaching for the apple");
		// Once the pet reaches for the food, the eat table's trigger handler is called directly
		// with the placed food's collider.
		GameObject.Find("EatTable(Clone)").GetComponent<ActivityPropEatObject>().OnTriggerEnter(GenerateFood.currentfoodObj.GetComponentInChildren<Collider>());
		RunUntil(() => fed == 1, "the apple eaten");
		// One apple adds just under 10 food and 0.1 fat, and resets the food timer to under 60
		// seconds.
		Assert.InRange(Stat(StatDataModel.EnumStatsType.FOOD) - food, 9.9f, 10f);
		Assert.Equal(fat + 0.1f, Stat(StatDataModel.EnumStatsType.FAT), 3);
		Assert.True(Timers.ElapsedFoodTime < 60);
		GameHost.Frames(10);
		Assert.Equal(2, InventoryManager.Instance.FoodItemsDictionary.First(item => item.Key.ItemId == "food_apple").Value.Amount);
		// Once the food is eaten, currentfoodObj is back to null.
		Assert.Null(GenerateFood.currentfoodObj);
		Input("click BedroomButton");
		RunUntil(() => GameHost.InState<GameStateBedroom>() && GameObject.Find("Bed") != null, "back in the bedroom");
		// Going back to the bedroom must leave no LeftHilt or RightHilt objects behind.
		Assert.Null(GameObject.Find("LeftHilt"));
		Assert.Null(GameObject.Find("RightHilt"));
	}

	[Fact]
	public void TimedPowerupsAddToARunningTimerAndRestartAFinishedOneWhileRefillsFillTheBar()
	{
		GameSession.BootToBedroom(GameSession.NewFolder());
		PowerupItemsManager powerups = PowerupItemsManager.Instance;
		// A new save has no no-weight-gain time running.
		Assert.Equal(0, powerups.RemainingTimeNoWeightGain);
		PowerupDataModel weight = powerups.GetPowerupDetails("com.fitthefat2.weight1");
		weight.ApplyEffects();
		// One use gives 86400 seconds, which is one day, and the range allows one second to tick.
		Assert.InRange(powerups.RemainingTimeNoWeightGain, 86399, 86400);
		weight.ApplyEffects();
		// A second use while the timer runs adds another day, for 172800 seconds.
		Assert.InRange(powerups.RemainingTimeNoWeightGain, 172799, 172800);
		// Moving the stored start 200000 seconds back, which is more than the 172800 granted,
		// leaves no time remaining.
		UserDataManager.Instance.SetUserData<long>("ElapsedNoWeightGainTime", Utils.TimeUtils.Timestamp - 200000);
		Assert.Equal(0, powerups.RemainingTimeNoWeightGain);
		weight.ApplyEffects();
		// Applied after the time has run out, the power-up restarts at one day instead of adding
		// to the old total.
		Assert.InRange(powerups.RemainingTimeNoWeightGain, 86399, 86400);

		Assert.Equal(0, powerups.RemainingTimeDoubleWeightLoss);
		powerups.GetPowerupDetails("com.fitthefat2.fatloss2").ApplyEffects();
		// The other boost gives two days, starting from zero.
		Assert.InRange(powerups.RemainingTimeDoubleWeightLoss, 172799, 172800);

		StatsManager.Instance.SetResource(StatDataModel.EnumStatsType.FOOD, 10f);
		powerups.GetPowerupDetails("com.fitthefat2.hunger1").ApplyEffects();
		// The hunger refill fills food from 10 to 100 at once and does not switch on infinite
		// food.
		Assert.Equal(100f, Stat(StatDataModel.EnumStatsType.FOOD));
		Assert.False(powerups.HasInfiniteFood);
	}

	[Fact]
	public void FoodAddsFatWhileThereIsFatElseTakesThinAndNoWeightGainKeepsTheWeight()
	{
		GameSession.BootToBedroom(GameSession.NewFolder());
		FoodItemDataModel sandwich = FoodItemsManager.Instance.GetFoodDetails("food_sandwich");
		StatsManager.Instance.SetResource(StatDataModel.EnumStatsType.FOOD, 10f);
		float fat = Stat(StatDataModel.EnumStatsType.FAT), thin = Stat(StatDataModel.EnumStatsType.THIN);
		sandwich.ApplyEffects();
		// With fat above zero, a sandwich adds 25 food (10 to 35) and 0.5 fat, while THIN stays
		// the same.
		Assert.Equal(35f, Stat(StatDataModel.EnumStatsType.FOOD), 2);
		Assert.Equal(fat + 0.5f, Stat(StatDataModel.EnumStatsType.FAT), 3);
		Assert.Equal(thin, Stat(StatDataModel.EnumStatsType.THIN));

		// At zero fat, the same sandwich leaves fat at 0 and takes 0.3 from THIN instead.
		StatsManager.Instance.SetResource(StatDataModel.EnumStatsType.FAT, 0f);
		sandwich.ApplyEffects();
		Assert.Equal(0f, Stat(StatDataModel.EnumStatsType.FAT));
		Assert.Equal(thin - 0.3f, Stat(StatDataModel.EnumStatsType.THIN), 3);

		// While no-weight-gain runs, neither fat nor THIN changes, but food still rises by 25 per
		// sandwich: 35, 60, then 85.
		PowerupItemsManager.Instance.AppyEffect(PowerupDataModel.EnumPowerupType.NoWeightGain, 3600);
		sandwich.ApplyEffects();
		Assert.Equal(0f, Stat(StatDataModel.EnumStatsType.FAT));
		Assert.Equal(thin - 0.3f, Stat(StatDataModel.EnumStatsType.THIN), 3);
		Assert.Equal(85f, Stat(StatDataModel.EnumStatsType.FOOD), 1);
	}

	[Fact]
	public void TheSpecialAnimationFollowsTheInactivityAndHungerWins()
	{
		// The alone date is set two hours back before the boot, so the start itself plays one of
		// the animations for that time away.
		Timers._lastAloneDate = DateTime.Now.AddHours(-2);
		GameSession.BootToBedroom(GameSession.NewFolder());
		RunUntil(() => new[] { 7, 11, 10 }.Any(id => Player.Instance.IsPlayingReaction(id)), "the animation after an hour away");
		// PlayAnimationAfterInactivity is private, so it is fetched through reflection and invoked
		// on the manager.
		System.Reflection.MethodInfo play = typeof(SpecialAnimationManager).GetMethod("PlayAnimationAfterInactivity", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
		// Stops the current reaction, sets food and the alone time, and runs the check once. It
		// returns true if one of the given ids plays, or if nothing plays when the list is empty.
		Func<double, float, int[], bool> plays = (seconds, food, ids) =>
		{
			Player.Instance.StopCurrentReaction();
			StatsManager.Instance.SetResource(StatDataModel.EnumStatsType.FOOD, food);
			Timers._lastAloneDate = DateTime.Now.AddSeconds(-seconds);
			play.Invoke(SpecialAnimationManager.Instance, null);
			return ids.Length == 0 ? !Player.Instance.IsPlayingReaction(-1) : ids.Any(id => Player.Instance.IsPlayingReaction(id));
		};
		// Ten seconds alone plays nothing, and longer absences pick from different sets. With food
		// at 0, the two-hour case plays 13 alone instead of its usual set, so hunger takes
		// priority over the time away.
		Assert.True(plays(10, 50f, new int[0]));
		Assert.True(plays(30, 50f, new[] { 11, 12, 18, 16 }));
		Assert.True(plays(7200, 50f, new[] { 7, 11, 10 }));
		Assert.True(plays(172800, 50f, new[] { 16, 12, 15 }));
		Assert.True(plays(7200, 0f, new[] { 13 }));
	}
}
