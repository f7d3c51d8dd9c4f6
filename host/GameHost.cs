using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// The part of the Unity player the phone runs: builds the boot scene and advances frames.
public static class GameHost
{
	// What the boot scene holds besides GameEngine: every manager singleton and the scene singletons
	// the game reaches before it could create them. They sit under GameEngine's object, which it
	// keeps across scene loads. StatsManager updates before GameStateManager, so the stats are first ready
	// (and a gift kept from the last session is re-created) once the bedroom has begun.
	static readonly Type[] BootTypes =
	{
		typeof(StatsManager), typeof(GameStateManager), typeof(PlayFabManager), typeof(UserDataManager),
		typeof(VersionManager), typeof(PlayerManager), typeof(InventoryManager),
		typeof(ActivityManager), typeof(FoodItemsManager), typeof(PowerupItemsManager), typeof(CoinsItemsManager),
		typeof(SpecialPackItemsManager), typeof(WardrobeItemsManager), typeof(AdsManager), typeof(IncentivesManager),
		typeof(ChallengeManager), typeof(SettingsGlobalsManager), typeof(SpecialAnimationManager), typeof(TipManager),
		typeof(TutorialManager), typeof(AchievementManager), typeof(FitnessManager), typeof(HealthDataManager),
		typeof(SocialManager), typeof(AnalyticsManager), typeof(PaymentManager), typeof(SoundManager),
		typeof(ParticlesManager), typeof(NotificationManager), typeof(UI.LocalizationManager), typeof(Lean.LeanTouch),
	};

	public static void Boot(string dataFolder)
	{
		UnityHost.Boot(dataFolder);
		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		camera.AddComponent<SmoothFollowCamera>();
		UnityEngine.Object.DontDestroyOnLoad(camera);
		GameObject uiRoot = new GameObject("UI Root");
		uiRoot.layer = LayerMask.NameToLayer("UI");
		new GameObject("UICamera").transform.parent = uiRoot.transform;
		uiRoot.AddComponent<UI.GUIManager>();
		GameObject engine = new GameObject("GameEngine");
		engine.AddComponent<GameEngine>();
		foreach (Type type in BootTypes)
		{
			GameObject manager = new GameObject(type.Name);
			manager.transform.parent = engine.transform;
			manager.AddComponent(type);
		}
	}

	public static void Frames(int count)
	{
		for (int i = 0; i < count && !UnityHost.QuitRequested; i++)
		{
			UnityHost.Frame();
		}
	}

	// Runs frames until the condition holds; false if it did not within maxSeconds of game time.
	public static bool RunUntil(Func<bool> condition, float maxSeconds = 60f)
	{
		for (int i = 0; i < maxSeconds * 60f && !UnityHost.QuitRequested; i++)
		{
			if (condition())
				return true;
			UnityHost.Frame();
		}
		return condition();
	}

	public static bool InState<T>()
	{
		return GameStateManager.Instance != null && GameStateManager.Instance.currentGameState is T;
	}

	// Every active label under the UI root, as "object: text".
	public static List<string> Screen()
	{
		UI.GUIManager gui = UI.GUIManager.Instance;
		if (gui == null)
			return new List<string>();
		return gui.GetComponentsInChildren<UILabel>()
			.Where(label => label.gameObject.activeInHierarchy && label.enabled)
			.Select(label => label.name + ": " + label.text)
			.ToList();
	}

	// One input command; returns false for quit.
	public static bool Command(string line, Action<string> output)
	{
		string[] parts = line.Trim().Split(new[] { ' ' }, 2);
		string argument = parts.Length > 1 ? parts[1].Trim() : "";
		switch (parts[0])
		{
			case "":
				break;
			case "click":
				if (!UnityHost.Click(argument))
					output("no active object named " + argument);
				break;
			case "tap":
				if (!UnityHost.Tap(argument))
					output("no object named " + argument);
				break;
			case "key":
				UnityHost.Key(argument);
				break;
			case "wait":
				Frames((int)Math.Round(float.Parse(argument, System.Globalization.CultureInfo.InvariantCulture) * 60f));
				break;
			case "show":
				foreach (string label in Screen())
					output(label);
				break;
			case "pause":
				UnityHost.Pause(true);
				break;
			case "resume":
				UnityHost.Pause(false);
				break;
			case "quit":
				return false;
			default:
				output("unknown command: " + line);
				break;
		}
		return true;
	}
}
