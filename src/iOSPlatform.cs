/*
 * Reports achievements and leaderboard scores through Unity's Social API. Initialize starts
 * authentication and seeds five leaderboard ids at zero. Update waits for authentication, then
 * once fetches linked Game Center ids and loads achievements and scores asynchronously.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class iOSPlatform : ISocialPlatform {

	Dictionary<string, UnityEngine.SocialPlatforms.IAchievement> achievementList = new Dictionary<string, UnityEngine.SocialPlatforms.IAchievement>();
	Dictionary<string, long> scores = new Dictionary<string, long>();
    bool retrievedGCNames = false;

	public void Initialize() 
	{
		// Authenticate without a callback
        Social.localUser.Authenticate(null);

        // Setup the default scores
        scores.Add("com.fitthefat2.currentweight", 0);
        // Dictionary.Add throws on a duplicate key, so a second Initialize call fails.
        scores.Add("com.fitthefat2.ropesskipped", 0);
        scores.Add("com.fitthefat2.dumbbellreps", 0);
        scores.Add("com.fitthefat2.punchesthrown", 0);
        scores.Add("com.fitthefat2.randistance", 0);
	}

	public void Update() 
	{
		// Load the achievements when we're authenticated
        if (Social.localUser.authenticated && !retrievedGCNames)
		{
            // The flag is set before the asynchronous loads so they are requested once, not every
            // frame while callbacks are pending.
            retrievedGCNames = true;

            PlayFabManager.Instance.GetLinkedGameCenterIDs(Social.localUser.userName);
			Social.LoadAchievements(achievements =>
			{
				achievementList = achievements.ToDictionary(a => a.id, a => a);
			});

			foreach (string id in scores.Keys)
			{
				Social.LoadScores(id, scoreList =>
				{
					foreach (var score in scoreList) 
					{
						// Every returned entry overwrites the same key, so the last score in the
						// list is kept.
						scores[id] = score.value;
					}
				});
			}
         }
	}

	public void ReportAchievementProgress( string id, float progress = 100.0f )
	{
		if (Social.localUser.authenticated)
		{
			UnityEngine.SocialPlatforms.IAchievement achievement = null;
			// Ids missing from the loaded achievements, including every id before loading
			// finishes, are skipped without a report.
			if (achievementList.TryGetValue(id, out achievement))
			{
				achievement.percentCompleted = progress;
				achievement.ReportProgress((success) => {});
			}
		}
	}

	public void ReportLeaderboardProgress( string id, long score )
	{
		if (Social.localUser.authenticated)
		{
			Social.ReportScore(score, id, (success) => {});
		}
	}
}
