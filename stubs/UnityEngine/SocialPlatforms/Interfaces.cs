// Stand-in for the Unity engine: the UnityEngine.SocialPlatforms interfaces (platform, local user, score, achievement).
using System;

namespace UnityEngine.SocialPlatforms
{
	/// <summary>
	/// Unity's versions of these interfaces declare more members than these.
	/// </summary>
	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ReportScore(long score, string board, Action<bool> callback);
		void LoadScores(string leaderboardID, Action<IScore[]> callback);
		void LoadAchievements(Action<IAchievement[]> callback);
	}

	public interface IUserProfile
	{
		string userName { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}

	public interface IScore
	{
		long value { get; }
	}

	public interface IAchievement
	{
		string id { get; }
		double percentCompleted { get; set; }
		void ReportProgress(Action<bool> callback);
	}
}
