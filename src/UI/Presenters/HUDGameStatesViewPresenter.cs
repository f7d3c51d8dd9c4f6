namespace UI.Presenters
{
	/// <summary>
	/// The room buttons (the current room's button is hidden) and the bedroom's inventory button.
	/// </summary>
	public class HUDGameStatesViewPresenter : BaseViewPresenter
	{
		public ButtonViewPresenter BedroomButton;
		public ButtonViewPresenter GymButton;
		public ButtonViewPresenter KitchenButton;
		public ButtonViewPresenter InventoryButton;
	}
}
