/// <summary>
/// The platform's game service (achievements and leaderboards) behind SocialManager.
/// </summary>
public interface ISocialPlatform
{
	void Initialize();
	void Update();
	void ReportAchievementProgress(string id, float progress = 100f);
	void ReportLeaderboardProgress(string id, long score);
}
