using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameEngine : MonoBehaviourSingleton<GameEngine>
{
	private struct TimerArgument
	{
		public TimerArgument(string id, float timeout, TimerCallback callback) : this()
		{
			timerId = id;
			timerTimeout = timeout;
			timerCallback = callback;
		}

		public string timerId { get; private set; }
		public float timerTimeout { get; private set; }
		public TimerCallback timerCallback { get; private set; }
	}

	private List<ManagerInterface> managers = new List<ManagerInterface>();
	private Dictionary<string, Coroutine> timers = new Dictionary<string, Coroutine>();
	private string localization = UI.LocalizationManager.en_GB;

	public CameraSettingsDataModel DefaultCameraSettings { get; private set; }
	public EventManager EventManager { get; private set; }
	public List<ManagerInterface> AllManagers { get { return managers; } }
	public string Localization
	{
		get { return localization; }
		set
		{
			localization = value;
			UI.LocalizationManager.Instance.LanguageChanged(value);
			PlayerManager.Instance.SaveLanguage(value);
		}
	}

	public void Awake()
	{
		Utils.DebugLog.Info("GameEngine started");
		DontDestroyOnLoad(this);

		EventManager = new EventManager();
		Application.targetFrameRate = 60;

#if DEBUG_BUILD
		Utils.DebugLog.Info("[GameEngine] Debug Build");
#else
		Utils.DebugLog.Info("[GameEngine] Release Build");
#endif
	}

	// Use this for initialization
	public void Start()
	{
		GameStateManager.Instance.ChangeGameState(new GameStateLogin());
	}

	// Update is called once per frame
	public void Update()
	{
		if (!GameStateManager.Instance.PlayerIsInGymActivity)
		{
			if (Input.GetKeyUp(KeyCode.Escape))
			{
				if (!UI.GUIManager.Instance.AndroidBackPressed())
				{
					AndroidJavaClass activityInfoUnity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
					AndroidJavaObject currentActivity = activityInfoUnity.GetStatic<AndroidJavaObject>("currentActivity");
					currentActivity.Call<bool>("moveTaskToBack", true);
				}
			}
		}
	}

	public void SaveSettings()
	{
		StatsManager.Instance.SaveStats();
		AdsManager.Instance.SaveFrequencies();
		UserDataManager.Instance.Save();
	}

	public void AddManager(ManagerInterface manager)
	{
		if (!managers.Contains(manager))
		{
			managers.Add(manager);
		}
	}

	public void SetDefaultCameraSettings(string data)
	{
		DefaultCameraSettings = new CameraSettingsDataModel(data);
	}

	public void ShareText(string message)
	{
		string[] stringData = message.Split(',');
		string method = stringData[0];
		bool success = stringData[1].Equals("true");
		EventManager.Raise(new GameEvents.ShareMedia()
		{
			Success = success,
			Method = method
		});
		Utils.DebugLog.Info("[GameEngine] ShareText {0} {1}", method, success);
	}

	public void ShareImage(string message)
	{
		string[] stringData = message.Split(',');
		string method = stringData[0];
		bool success = stringData[1].Equals("true");
		EventManager.Raise(new GameEvents.ShareMedia()
		{
			Success = success,
			Method = method
		});
		Utils.DebugLog.Info("[GameEngine] ShareImage {0} {1}", method, success);
	}

	public delegate void TimerCallback();

	public void StartTimer(string id, float timeout, TimerCallback callback)
	{
		StopTimer(id);

		Coroutine coroutine = StartCoroutine("Timer", new TimerArgument(id, timeout, callback));
		timers.Add(id, coroutine);

		Utils.DebugLog.Info("[GameEngine] Starting timer {0} with timeout {1}", id, timeout);
	}

	public void StopTimer(string id)
	{
		Coroutine coroutine = null;
		if (timers.TryGetValue(id, out coroutine) && timers.Remove(id))
		{
			StopCoroutine(coroutine);
			Utils.DebugLog.Info("[GameEngine] Stopped timer {0}", id);
		}
	}

	private IEnumerator Timer(TimerArgument args)
	{
		yield return new WaitForSeconds(args.timerTimeout);
		args.timerCallback();
		Utils.DebugLog.Info("[GameEngine] timer {0} done", args.timerId);
	}
}
