namespace UI.Presenters
{
	/// <summary>
	/// The room buttons (the current room's button is hidden) the bedroom's inventory button and the shop button.
	/// </summary>
	public class HUDGameStatesViewPresenter : BaseViewPresenter
	{
		public ButtonViewPresenter BedroomButton;
		public ButtonViewPresenter GymButton;
		public ButtonViewPresenter KitchenButton;
		public ButtonViewPresenter InventoryButton;
		public ButtonViewPresenter ShopButton;
	}
}
