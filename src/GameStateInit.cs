using System;
using System.Collections.Generic;
using UnityEngine;
using UI;
using Utils;

/// <summary>
/// Runs once after login: fetches the catalog and the inventory, waits until every registered
/// manager is ready, initializes them (settings, inventory, stats and the player's stat state
/// before the managers that read them, challenges last), creates the Player, post-initializes the
/// managers and opens the bedroom. The saved language applies first; the splash screen shows a
/// tip and stays up until the bedroom hides it.
/// </summary>
public class GameStateInit : GameStateManager.GameState
{
	private const string PlayerPrefabPath = "Player";
	private const float ReportInterval = 5f;

	private static readonly Type[] InitializeFirst =
	{
		typeof(SettingsGlobalsManager),
		typeof(InventoryManager),
		typeof(StatsManager),
		typeof(PlayerManager)
	};

	private static readonly Type[] InitializeLast =
	{
		typeof(ChallengeManager)
	};

	private bool initialized;
	private float waitTime;
	private float nextReport = ReportInterval;

	public override void Begin()
	{
		DebugLog.Info("[GameStateInit] Fetching catalog and inventory");
		PlayFabManager.Instance.FetchItemCatalog();
		GameEngine.Instance.Localization = PlayerManager.Instance.Language;
		GUIManager.Instance.HUDSplashScreenViewController.ShowTip(TipManager.Instance.GetRandomTip());
	}

	public override void Update()
	{
		if (initialized)
		{
			return;
		}

		List<ManagerInterface> managers = GameEngine.Instance.AllManagers;
		List<ManagerInterface> notReady = managers.FindAll(m => !m.Ready());
		if (notReady.Count > 0)
		{
			waitTime += Time.deltaTime;
			if (waitTime >= nextReport)
			{
				nextReport += ReportInterval;
				DebugLog.Info("[GameStateInit] Waiting for {0}", string.Join(", ", notReady.ConvertAll(m => m.GetType().Name)));
			}
			return;
		}

		initialized = true;
		List<ManagerInterface> ordered = InitializationOrder(managers);

		DebugLog.Info("[GameStateInit] Initializing {0}", string.Join(", ", ordered.ConvertAll(m => m.GetType().Name)));
		foreach (ManagerInterface manager in ordered)
		{
			manager.Initialize();
		}

		CreatePlayer();

		foreach (ManagerInterface manager in ordered)
		{
			manager.PostInitialize();
		}

		Timers.StartSession();
		Camera.main.GetComponentInChildren<SmoothFollowCamera>().PushSettings(GameEngine.Instance.DefaultCameraSettings);

		GameStateManager.Instance.ChangeGameState(new GameStateBedroom());
	}

	public override void End()
	{
		DebugLog.Info("[GameStateInit] Done after waiting {0:0.0} s for the managers", waitTime);
	}

	private static List<ManagerInterface> InitializationOrder(List<ManagerInterface> managers)
	{
		List<ManagerInterface> ordered = new List<ManagerInterface>();
		foreach (Type type in InitializeFirst)
		{
			ordered.AddRange(managers.FindAll(m => m.GetType() == type));
		}
		ordered.AddRange(managers.FindAll(m => !ordered.Contains(m) && Array.IndexOf(InitializeLast, m.GetType()) < 0));
		foreach (Type type in InitializeLast)
		{
			ordered.AddRange(managers.FindAll(m => m.GetType() == type));
		}
		return ordered;
	}

	private static void CreatePlayer()
	{
		if (Player.Instance != null)
		{
			return;
		}

		GameObject prefab = Resources.Load<GameObject>(PlayerPrefabPath);
		GameObject player = UnityEngine.Object.Instantiate(prefab);
		DebugLog.Info("[GameStateInit] Created {0}", player.name);
	}
}
