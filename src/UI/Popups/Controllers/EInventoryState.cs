namespace UI.Popups.Controllers
{
	/// <summary>
	/// The item list the inventory popup shows.
	/// </summary>
	public enum EInventoryState
	{
		Food,
		Powerups
	}
}
