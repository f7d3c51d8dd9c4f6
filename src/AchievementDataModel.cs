/// <summary>
/// One entry of the Achievements title data: the platform's achievement id, the statistic that
/// counts towards it and the count that completes it.
/// </summary>
public class AchievementDataModel : BaseDataModel
{
	public string AchievementId
	{
		get { return GetProperty<string>(string.Empty); }
	}

	public string Statistic
	{
		get { return GetProperty<string>(string.Empty); }
	}

	public int Target
	{
		get { return GetProperty<int>(0); }
	}
}
