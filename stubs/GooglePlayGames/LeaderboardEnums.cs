// Stand-in for Google Play Games: the leaderboard query enums (start, collection, time span).
namespace GooglePlayGames.BasicApi
{
	public enum LeaderboardStart
	{
		PlayerCentered,
	}

	public enum LeaderboardCollection
	{
		Public,
	}

	public enum LeaderboardTimeSpan
	{
		AllTime,
	}
}
