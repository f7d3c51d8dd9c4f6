/*
 * Boots a new save folder to the bedroom and checks for 300 coins and a stamina label, then sets
 * food to 50, quits and reboots the same folder to check that the values carry over.
 */
using Xunit;

public class StartTests
{
	[Fact]
	public void NewAccountReachesTheBedroomAndTheReturningPlayerKeepsItsState()
	{
		string folder = GameSession.NewFolder();
		GameSession.BootToBedroom(folder);
		Assert.Contains("Coins: 300", GameHost.Screen());
		Assert.Contains(GameHost.Screen(), label => label.StartsWith("Stamina: "));
		Assert.NotNull(Player.Instance);
		StatsManager.Instance.SetResource(StatDataModel.EnumStatsType.FOOD, 50f);
		GameSession.Quit();

		GameSession.BootToBedroom(folder);
		// The range lets food be anywhere from 49 to 50, so a drop of up to one point after the
		// reboot still passes.
		Assert.InRange(StatsManager.Instance.GetCurrentResource(StatDataModel.EnumStatsType.FOOD), 49f, 50f);
		Assert.Contains("Coins: 300", GameHost.Screen());
	}
}
