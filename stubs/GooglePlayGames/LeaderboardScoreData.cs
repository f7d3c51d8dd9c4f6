// Stand-in for Google Play Games: LeaderboardScoreData, the answer to LoadScores (the player's own score, or null).
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
	public class LeaderboardScoreData
	{
		public IScore PlayerScore { get; private set; }

		internal LeaderboardScoreData(IScore playerScore)
		{
			PlayerScore = playerScore;
		}
	}
}
