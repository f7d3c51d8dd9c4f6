using Utils;

/// <summary>
/// Reports achievement progress to the platform's game service. An achievement counts the steps of
/// a statistic up to its target; the steps already reported are kept in user data
/// ("Achievement&lt;id&gt;") and only new steps are reported, when the game state changes.
/// </summary>
public class AchievementManager : DataManagerSingleton<AchievementManager, AchievementDataModel>, ManagerInterface
{
	private bool ready;

	public override void Awake()
	{
		GameEngine.Instance.AddManager(this);
		base.Awake();
	}

	public override void SetData(string data)
	{
		base.SetData(data);
		ready = true;
	}

	public bool Ready()
	{
		return ready;
	}

	public void Initialize()
	{
		GameEngine.Instance.EventManager.AddListener<GameEvents.ChangeNewState>(OnChangeNewState);
	}

	public void PostInitialize()
	{
		ReportProgress();
	}

	private void OnChangeNewState(GameEvents.ChangeNewState e)
	{
		ReportProgress();
	}

	private void ReportProgress()
	{
		foreach (AchievementDataModel achievement in itemList)
		{
			string key = "Achievement" + achievement.AchievementId;
			int reported = UserDataManager.Instance.GetUserData<int>(key, 0);
			int steps = System.Math.Min(UserDataManager.Instance.GetStatistic(achievement.Statistic), achievement.Target);
			if (steps > reported)
			{
				SocialManager.Instance.ReportAchievementProgress(achievement.AchievementId, steps - reported);
				UserDataManager.Instance.SetUserData<int>(key, steps);
				DebugLog.Info("[AchievementManager] {0}: {1}/{2}", achievement.AchievementId, steps, achievement.Target);
			}
		}
	}
}
