/*
 * Stores a user value of 42 and a statistic of 7, saves settings and runs ten frames, then reboots
 * the same folder and expects both values to read back unchanged.
 */
using Xunit;

public class UserDataTests
{
	[Fact]
	public void ValuesAndStatisticsReachTheBackendAndComeBackAtTheNextLogin()
	{
		string folder = GameSession.NewFolder();
		GameSession.BootToBedroom(folder);
		UserDataManager.Instance.SetUserData("TestValue", 42);
		UserDataManager.Instance.SetStatistic("TestStatistic", 7);
		GameEngine.Instance.SaveSettings();
		GameHost.Frames(10);

		GameSession.BootToBedroom(folder);
		Assert.Equal(42, UserDataManager.Instance.GetUserData<int>("TestValue"));
		Assert.Equal(7, UserDataManager.Instance.GetStatistic("TestStatistic"));
	}
}
