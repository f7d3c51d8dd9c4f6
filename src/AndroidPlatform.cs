using System;
#if UNITY_ANDROID && !UNITY_WEBGL 
using GooglePlayGames;
using GooglePlayGames.BasicApi;
#endif
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

//------------------------------------------------------------------------------
public class AndroidPlatform : ISocialPlatform {

    private Dictionary<string, IAchievement> achievementList = new Dictionary<string, IAchievement>();
    private Dictionary<string, string> achivementIds = new Dictionary<string, string>();

    private Dictionary<string, long> scores = new Dictionary<string, long>();
    private Dictionary<string, string> scoreIds = new Dictionary<string, string>();

    bool retrievedGCNames = false;

    //------------------------------------------------------------------------------

    public void Initialize() {
#if UNITY_ANDROID && !UNITY_WEBGL 
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().Build();
        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.DebugLogEnabled = false;
        PlayGamesPlatform.Activate();
        Social.localUser.Authenticate(null);

        scores.Add("com.fitthefat2.currentweight", 0);
        scoreIds.Add("com.fitthefat2.currentweight", "LEADERBOARD_ID_CURRENT_WEIGHT");

        scores.Add("com.fitthefat2.ropesskipped", 0);
        scoreIds.Add("com.fitthefat2.ropesskipped", "LEADERBOARD_ID_ROPES_SKIPPED");

        scores.Add("com.fitthefat2.dumbbellreps", 0);
        scoreIds.Add("com.fitthefat2.dumbbellreps", "LEADERBOARD_ID_DUMBBELL_REPS");

        scores.Add("com.fitthefat2.punchesthrown", 0);
        scoreIds.Add("com.fitthefat2.punchesthrown", "LEADERBOARD_ID_PUNCHES_THROWN");

        scores.Add("com.fitthefat2.randistance", 0);
        scoreIds.Add("com.fitthefat2.randistance", "LEADERBOARD_ID_RAN_DISTANCE");

        scores.Add("com.fitthefat2.jumproperecord", 0);
        scoreIds.Add("com.fitthefat2.jumproperecord", "LEADERBOARD_ID_JUMP_ROPE_RECORD");

        scores.Add("com.fitthefat2.treadmillrecord", 0);
        scoreIds.Add("com.fitthefat2.treadmillrecord", "LEADERBOARD_ID_TREADMILL_RECORD");

        scores.Add("com.fitthefat2.dumbbellsrecord", 0);
        scoreIds.Add("com.fitthefat2.dumbbellsrecord", "LEADERBOARD_ID_DUMBBELLS_RECORD");

        scores.Add("com.fitthefat2.boxingrecord", 0);
        scoreIds.Add("com.fitthefat2.boxingrecord", "LEADERBOARD_ID_BOXING_RECORD");
#endif
    }
    //------------------------------------------------------------------------------

    public void Update() {
#if UNITY_ANDROID && !UNITY_WEBGL 
        if (Social.localUser.authenticated && !retrievedGCNames) {
            retrievedGCNames = true;
            PlayFabManager.Instance.GetLinkedPlayGamesIDs(Social.localUser.userName);

            foreach (string id in scores.Keys) {
                PlayGamesPlatform.Instance.LoadScores(scoreIds[id],
                LeaderboardStart.PlayerCentered, 1,
                LeaderboardCollection.Public,
                LeaderboardTimeSpan.AllTime, (LeaderboardScoreData data) => {
                    if (data.PlayerScore != null)
                        scores[id] = data.PlayerScore.value;
                });

            }
        }
#endif
    }

    //------------------------------------------------------------------------------
    public void ReportAchievementProgress(string id, float progress = 100f) {
#if UNITY_ANDROID && !UNITY_WEBGL 
        if (Social.localUser.authenticated && achievementList.ContainsKey(id)) {
            PlayGamesPlatform.Instance.IncrementAchievement(
            achivementIds[id], Convert.ToInt32(progress), null);

        }
#endif
    }

    //------------------------------------------------------------------------------
    public void ReportLeaderboardProgress(string id, long score) {
#if UNITY_ANDROID && !UNITY_WEBGL 
        if (Social.localUser.authenticated && scoreIds.ContainsKey(id)) {
            Social.ReportScore(score, scoreIds[id], success => { });
        }
#endif
    }
}
//------------------------------------------------------------------------------
