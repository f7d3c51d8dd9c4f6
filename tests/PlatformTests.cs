/*
 * Drives a booted game through GameHost by clicking named buttons, running frames and reading the
 * screen as a list of text lines. The tests cover settings that survive a restart, localization
 * coverage, leaderboard scores and account links, the daily health bonus, sharing, analytics log
 * lines, title news and named timers. The helpers at the top wrap the repeated steps. Click waits
 * 20 frames after each click, BootWithHealth writes health.json into a fresh save folder before
 * booting, and Score blocks until a leaderboard reply arrives. Several tests boot twice on the
 * same folder to prove values were saved.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using Xunit;

// Settings, leaderboards and linked accounts, the health bonus, sharing, analytics and the small calls.
public class PlatformTests
{
	/// <summary>
	/// Sends the click with a no-op reply callback, then runs 20 frames so the UI has reacted
	/// before the caller reads the screen.
	/// </summary>
	static void Click(string name)
	{
		GameHost.Command("click " + name, s => { });
		GameHost.Frames(20);
	}

	/// <summary>
	/// Screen returns a list of lines, so Contains checks for an equal whole line, not a substring.
	/// </summary>
	static bool OnScreen(string line)
	{
		return GameHost.Screen().Contains(line);
	}

	/// <summary>
	/// The health answer is written into the new save folder before the boot, so it is already
	/// there when the game starts. The folder is returned so a test can boot on it again.
	/// </summary>
	static string BootWithHealth(string health)
	{
		string folder = GameSession.NewFolder();
		Directory.CreateDirectory(folder);
		File.WriteAllText(Path.Combine(folder, "health.json"), health);
		GameSession.BootToBedroom(folder);
		return folder;
	}

	/// <summary>
	/// Takes the first playing child Sound named "Music/Main". First throws if none is playing yet,
	/// so the tests run 90 frames after a boot before calling this.
	/// </summary>
	static float MusicVolume()
	{
		return SoundManager.Instance.GetComponentsInChildren<Sound>().First(s => s.name == "Music/Main" && s.IsPlaying).GetComponent<AudioSource>().volume;
	}

	/// <summary>
	/// The score starts at -1 as a "no reply yet" marker. The callback writes 0 when the player has
	/// no entry, so any reply ends the RunUntil wait. Only one player-centered, public, all-time
	/// row is requested.
	/// </summary>
	static long Score(string leaderboard)
	{
		long score = -1;
		PlayGamesPlatform.Instance.LoadScores(leaderboard, LeaderboardStart.PlayerCentered, 1, LeaderboardCollection.Public, LeaderboardTimeSpan.AllTime, data => score = data.PlayerScore != null ? data.PlayerScore.value : 0);
		GameHost.RunUntil(() => score >= 0);
		return score;
	}

	[Fact]
	public void SettingsScreenTogglesMusicSoundUnitsAndLanguageAndKeepsThem()
	{
		string folder = GameSession.NewFolder();
		GameSession.BootToBedroom(folder);
		GameHost.Frames(90);
		Assert.True(MusicVolume() > 0f);
		// The locale is set straight on the engine while the Language button still reads English.
		// A single LanguageButton click later must leave en_GB both in the engine and in the saved
		// "language" user data.
		GameEngine.Instance.Localization = "xx_XX";
		Click("SettingsButton");
		Assert.Contains("MusicButton: Music: on", GameHost.Screen());
		Assert.Contains("LanguageButton: Language: English", GameHost.Screen());

		// A looping effect at 0.3 volume shows that the Music toggle leaves effects alone, while
		// the Sound toggle mutes this source even though it is already playing.
		AudioSource fx = SoundManager.Instance.PlayFX("FX/Cadena Loop", 0.3f, true).GetComponent<AudioSource>();
		Click("MusicButton");
		Assert.Equal(0f, MusicVolume());
		Assert.Equal(0.3f, fx.volume);
		Click("SoundButton");
		Assert.Equal(0f, fx.volume);
		Click("UnitsButton");
		Click("LanguageButton");
		Assert.Contains("MusicButton: Music: off", GameHost.Screen());
		Assert.Contains("SoundButton: Sound: off", GameHost.Screen());
		// After the Units toggle the weight line is matched by its prefix and its " lb" suffix,
		// because the number depends on the pet's weight.
		Assert.Contains(GameHost.Screen(), l => l.StartsWith("Weight: ") && l.EndsWith(" lb"));
		Assert.Equal("en_GB", GameEngine.Instance.Localization);
		Assert.Equal("en_GB", UserDataManager.Instance.GetUserData<string>("language"));
		Click("CloseButton");
		Assert.DoesNotContain("MusicButton: Music: off", GameHost.Screen());
		GameSession.Quit();

		// Rebooting on the same folder proves that all three toggles were saved when the game
		// quit.
		GameSession.BootToBedroom(folder);
		Assert.False(PlayerManager.Instance.MusicEnabled);
		Assert.False(PlayerManager.Instance.AudioEnabled);
		Assert.False(PlayerManager.Instance.IsMetricSystem);
		// The 90 frames give the music time to start, so MusicVolume finds a playing source. It
		// must be silent until ActiveMusic(true) turns it back on.
		GameHost.Frames(90);
		Assert.Equal(0f, MusicVolume());
		PlayerManager.Instance.ActiveMusic(true);
		Assert.True(MusicVolume() > 0f);
	}

	[Fact]
	public void SavedLanguageAppliesAtStartAndEveryKeyTheCodeLooksUpHasAText()
	{
		string folder = GameSession.NewFolder();
		GameSession.BootToBedroom(folder);
		// The saved language needs the frames after SaveSettings to be written before the second
		// boot reads it back.
		UserDataManager.Instance.SetUserData("language", "xx_XX");
		GameEngine.Instance.SaveSettings();
		GameHost.Frames(10);

		GameSession.BootToBedroom(folder);
		Assert.Equal("xx_XX", GameEngine.Instance.Localization);
		UI.LocalizationManager texts = UI.LocalizationManager.Instance;
		// With that saved locale active at start, the music key still resolves to the text "Music:
		// on".
		Assert.Equal("Music: on", texts.GetLocalizedEntry("$settings.music.on.text"));

		// Walks up from the test binaries until it reaches the folder that holds Game.sln, and
		// treats that as the repository root.
		string root = AppContext.BaseDirectory;
		while (!File.Exists(Path.Combine(root, "Game.sln")))
			root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
		IEnumerable<string> files = Directory.GetFiles(Path.Combine(root, "src"), "*.cs", SearchOption.AllDirectories)
			.Concat(Directory.GetFiles(Path.Combine(root, "data"), "*.json", SearchOption.AllDirectories));
		// Collects every quoted "$key" literal in the .cs and .json sources and keeps the key
		// without the "$". The last character must be a letter, digit or underscore, so
		// "\"$settings.music.on.text\"" yields settings.music.on.text. One progress.<name>.text
		// key is added per ProgressType name, lowercased, along with two health error keys that
		// the scan would not find.
		List<string> keys = files.SelectMany(f => Regex.Matches(File.ReadAllText(f), "\"\\$([A-Za-z0-9_.]+[A-Za-z0-9_])\"").Select(m => m.Groups[1].Value))
			.Concat(Enum.GetNames(typeof(UI.GUIManager.ProgressType)).Select(t => "progress." + t.ToLowerInvariant() + ".text"))
			.Concat(new[] { "health.error.unauthorized", "health.error.unsuported" }).ToList();
		// A count above 100 guards against the scan silently finding no files.
		Assert.True(keys.Count > 100);
		// A lookup that returns the bare key unchanged counts as a key with no text.
		Assert.DoesNotContain(keys, key => texts.GetLocalizedEntry("$" + key) == key);
	}

	[Fact]
	public void RunningTotalsAndRecordsReachTheLeaderboardsAndTheAccountLinks()
	{
		GameSession.BootToBedroom(GameSession.NewFolder());
		// Scores and links need a signed-in Play Games user, so the test waits for authentication
		// first.
		Assert.True(GameHost.RunUntil(() => Social.localUser.authenticated));
		EventManager events = GameEngine.Instance.EventManager;
		// The two rope events sum to 17 on the running-total board, while the record board keeps
		// the larger single value, 12. 250.4 m reaches the board as 250 and 71.6 kg as 72, which
		// fits rounding to the nearest whole number.
		events.Raise(new GameEvents.RopeSkipped { Quantity = 12 });
		events.Raise(new GameEvents.RopeSkipped { Quantity = 5 });
		events.Raise(new GameEvents.BoxingPunchUpdate { Quantity = 30 });
		events.Raise(new GameEvents.DistanceWalked { Quantity = 250.4f });
		events.Raise(new GameEvents.DumbbelsRepMade { Quantity = 8 });
		events.Raise(new GameEvents.WeightUpdateEvent { Weight = 71.6f });
		GameHost.Frames(5);
		Assert.Equal(17, Score("LEADERBOARD_ID_ROPES_SKIPPED"));
		Assert.Equal(12, Score("LEADERBOARD_ID_JUMP_ROPE_RECORD"));
		Assert.Equal(30, Score("LEADERBOARD_ID_PUNCHES_THROWN"));
		Assert.Equal(30, Score("LEADERBOARD_ID_BOXING_RECORD"));
		Assert.Equal(250, Score("LEADERBOARD_ID_RAN_DISTANCE"));
		Assert.Equal(8, Score("LEADERBOARD_ID_DUMBBELLS_RECORD"));
		Assert.Equal(72, Score("LEADERBOARD_ID_CURRENT_WEIGHT"));
		Assert.Equal(17, PlayerManager.Instance.CurrentRopeSkipped);

		string googleId = Social.localUser.userName;
		PlayFabManager.Instance.LinkPlayGamesID(googleId);
		PlayFabManager.Instance.LinkGameCenterID("G:1234");
		// Either link call may produce the success message; the test only waits until it appears
		// on screen.
		Assert.True(GameHost.RunUntil(() => OnScreen("Message: Account Successfully Linked!")));
		string linked = null;
		// Asks PlayFab which account the Google ID now maps to, and expects it to be the manager's
		// own PlayFabID.
		PlayFabClientAPI.GetPlayFabIDsFromGoogleIDs(new GetPlayFabIDsFromGoogleIDsRequest { GoogleIDs = new List<string> { googleId } }, r => linked = r.Data[0].PlayFabId, e => { });
		Assert.True(GameHost.RunUntil(() => linked != null));
		Assert.Equal(PlayFabManager.Instance.PlayFabID, linked);
	}

	[Fact]
	public void YesterdaysExerciseOffersTheBonusOncePerDay()
	{
		// With 6000 steps and 10 minutes the offer must appear within 90 seconds, and its message
		// names both numbers and a loss of 1 point of fat.
		BootWithHealth("{\"steps\":6000,\"minutes\":10}");
		float weight = FitnessManager.Instance.CurrentWeight;
		Assert.True(GameHost.RunUntil(() => OnScreen("ClaimBonusButton: Claim bonus"), 90f));
		Assert.Contains("Message: You walked 6000 steps and exercised for 10 minutes. Your pet loses 1 points of fat!", GameHost.Screen());
		Click("ClaimBonusButton");
		// Claiming removes exactly one point's worth of weight, FatKiloPerPoint, compared to 3
		// decimal places.
		Assert.Equal(weight - FitnessManager.FatKiloPerPoint, FitnessManager.Instance.CurrentWeight, 3);
		// For 70 more seconds no second offer may appear on the same day.
		Assert.False(GameHost.RunUntil(() => OnScreen("ClaimBonusButton: Claim bonus"), 70f));

		// Moving the "LastHealthQuerry" pref back by a day is enough to bring the offer back, so
		// the once-per-day check rests on that pref.
		PlayerPrefs.SetString("LastHealthQuerry", Convert.ToString(DateTime.UtcNow.AddDays(-1)));
		Assert.True(GameHost.RunUntil(() => OnScreen("ClaimBonusButton: Claim bonus"), 70f));
	}

	[Fact]
	public void HealthBonusNeedsADailyLimitAndAnUnauthorizedAnswerShowsTheError()
	{
		// Both values sit just under round numbers, and here no offer may appear within 75
		// seconds. Because 6000 steps with only 10 minutes did qualify, steps alone can earn the
		// bonus.
		BootWithHealth("{\"steps\":4999,\"minutes\":29}");
		Assert.False(GameHost.RunUntil(() => OnScreen("ClaimBonusButton: Claim bonus"), 75f));
		GameSession.Quit();

		// An unauthorized access answer must turn into the fitness-data error message rather than
		// an offer.
		BootWithHealth("{\"access\":\"unauthorized\"}");
		Assert.True(GameHost.RunUntil(() => OnScreen("Message: Access to your fitness data was not allowed.")));
	}

	[Fact]
	public void SelfieShareButtonSharesThroughTheDeviceAndReportsIt()
	{
		GameSession.BootToBedroom(GameSession.NewFolder());
		List<GameEvents.ShareMedia> shares = new List<GameEvents.ShareMedia>();
		GameEngine.Instance.EventManager.AddListener<GameEvents.ShareMedia>(shares.Add);
		// Logged returns the log text written while the action runs, which is where the Answers
		// lines appear.
		string log = GameSession.Logged(() => Click("ShareButton"));
		Assert.Single(shares);
		Assert.True(shares[0].Success);
		Assert.Equal("ACTION_SEND", shares[0].Method);
		Assert.Contains("[Fabric Answers] LogShare(\"ACTION_SEND\", null, null, null, null)", log);

		// Unity's SendMessage calls ShareText at once, so the second event is already in the list.
		// The "method,success" string must yield Method "sms" with Success false.
		GameEngine.Instance.gameObject.SendMessage("ShareText", "sms,false");
		Assert.False(shares[1].Success);
		Assert.Equal("sms", shares[1].Method);
	}

	[Fact]
	public void EachAnalyticsHookWritesItsAnswersLine()
	{
		// The boot runs inside Logged too, so the login and sign-up lines written for a new save
		// folder are captured.
		string log = GameSession.Logged(() =>
		{
			GameSession.BootToBedroom(GameSession.NewFolder());
			EventManager events = GameEngine.Instance.EventManager;
			events.Raise(new GameEvents.ActivityBegins { ItemId = "com.fitthefat2.activity_treadmill" });
			events.Raise(new GameEvents.ActivityEnds { ItemId = "com.fitthefat2.activity_treadmill", Score = 3, Perfect = true });
			events.Raise(new GameEvents.ShopShown());
			events.Raise(new GameEvents.ShopItemBougth { ItemId = "food_apple", DisplayName = "Apple", Currency = "Virtual", Price = 5 });
			events.Raise(new GameEvents.ShopClosed());
			events.Raise(new GameEvents.GiftClaimed());
			// The challenge event carries the first in-progress challenge, cast to
			// Challenge.InProgress.
			events.Raise(new GameEvents.ChallengeComplete { ChallengeInfo = (Challenge.InProgress)ChallengeManager.Instance.InProgress[0] });
			UnityHost.Pause(true);
			UnityHost.Pause(false);
		});
		// Each entry is matched as a substring, so it fixes only the leading arguments of its
		// call. ShopClosed reports HasBought=True because an item was bought before the shop
		// closed.
		string[] expected =
		{
			"LogLogin(\"DeviceId\", True", "LogSignUp(\"New Account\", True", "LogLevelStart(\"com.fitthefat2.activity_treadmill\"",
			"LogLevelEnd(\"com.fitthefat2.activity_treadmill\", 3, True", "LogCustom(\"ShopOpen\"", "LogCustom(\"TimeUntilPurchase\"",
			"LogCustom(\"VirtualPurchase\"", "LogCustom(\"ShopClosed\", {HasBought=True})", "LogCustom(\"Gift Claimed\"", "LogCustom(\"ChallengeCompleted\"",
			"LogCustom(\"SessionProgress\"", "LogCustom(\"LinkHealthData\", {Provider=\"GoogleFit\"})"
		};
		foreach (string call in expected)
			Assert.Contains("[Fabric Answers] " + call, log);
	}

	[Fact]
	public void TitleNewsTipsOnTheSplashAndTimers()
	{
		// Boot, not BootToBedroom, is used so the splash state GameStateInit can still be seen.
		GameHost.Boot(GameSession.NewFolder());
		Assert.True(GameHost.RunUntil(() => GameHost.InState<GameStateInit>()));
		// The tip must be real text and not a raw key ending in ".text"; more than 20 characters
		// rules out an empty or short fallback.
		Assert.Contains(GameHost.Screen(), l => l.StartsWith("TipLabel: ") && !l.EndsWith(".text") && l.Length > 20);
		Assert.True(GameHost.RunUntil(() => GameHost.InState<GameStateBedroom>() && GameHost.Screen().Count > 0));

		List<TitleNewsItem> news = null;
		PlayFabManager.Instance.GetTitleNews(n => news = n);
		Assert.True(GameHost.RunUntil(() => news != null));
		Assert.Single(news);

		List<string> fired = new List<string>();
		// Starting "a" again with 2 seconds replaces its 1-second timer, and StopTimer cancels
		// "b". At 60 frames a second, 90 frames (1.5 s) fire nothing. 40 more frames (about 2.17 s
		// in all) fire only "a2".
		GameEngine.Instance.StartTimer("a", 1f, () => fired.Add("a"));
		GameEngine.Instance.StartTimer("b", 1f, () => fired.Add("b"));
		GameEngine.Instance.StartTimer("a", 2f, () => fired.Add("a2"));
		GameEngine.Instance.StopTimer("b");
		GameHost.Frames(90);
		Assert.Empty(fired);
		GameHost.Frames(40);
		Assert.Equal(new[] { "a2" }, fired);
	}
}
