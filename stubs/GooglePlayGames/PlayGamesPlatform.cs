// Stand-in for Google Play Games: PlayGamesPlatform, the social platform Activate puts behind UnityEngine.Social; sign-in, scores and achievements go to the device's sign-in service (SocialPlatforms.Local).
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform
	{
		private static PlayGamesPlatform instance;

		public static bool DebugLogEnabled { get; set; }

		private readonly Local service = new Local();
		private readonly Dictionary<string, int> achievementSteps = new Dictionary<string, int>();

		public static PlayGamesPlatform Instance
		{
			get
			{
				if (instance == null)
					InitializeInstance(new PlayGamesClientConfiguration.Builder().Build());
				return instance;
			}
		}

		/// <summary>
		/// The configuration is ignored here, and each call replaces the instance.
		/// </summary>
		public static void InitializeInstance(PlayGamesClientConfiguration configuration)
		{
			instance = new PlayGamesPlatform();
		}

		public static PlayGamesPlatform Activate()
		{
			Social.Active = Instance;
			Log("activated as Social.Active");
			return Instance;
		}

		public ILocalUser localUser
		{
			get { return service.localUser; }
		}

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			Log(string.Format("report score {0} to {1}", score, board));
			service.ReportScore(score, board, callback);
		}

		public void LoadScores(string leaderboardID, Action<IScore[]> callback)
		{
			service.LoadScores(leaderboardID, callback);
		}

		// The only player on this device is the signed-in one, so a player-centred page holds at most the player's score.
		public void LoadScores(string leaderboardId, LeaderboardStart start, int rowCount, LeaderboardCollection collection, LeaderboardTimeSpan timeSpan, Action<LeaderboardScoreData> callback)
		{
			service.LoadScores(leaderboardId, scores => callback(new LeaderboardScoreData(scores.Length > 0 ? scores[0] : null)));
		}

		public void LoadAchievements(Action<IAchievement[]> callback)
		{
			service.LoadAchievements(callback);
		}

		/// <summary>
		/// Step totals live only in this object's memory and start at zero each run, unlike Play
		/// Games, which keeps them per player on its servers.
		/// </summary>
		public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
		{
			int total;
			achievementSteps.TryGetValue(achievementID, out total);
			achievementSteps[achievementID] = total + steps;
			Log(string.Format("achievement {0} at {1} steps", achievementID, total + steps));
			service.ReportProgress(achievementID, total + steps, callback);
		}

		private static void Log(string message)
		{
			if (DebugLogEnabled)
				Debug.Log("[Play Games] " + message);
		}
	}
}
