namespace UI.Presenters
{
	/// <summary>
	/// The inventory: a tab per item kind and a fixed number of item slots.
	/// </summary>
	public class PopupInventoryViewPresenter : PopupViewPresenter
	{
		public ButtonViewPresenter FoodTabButton;
		public ButtonViewPresenter PowerupsTabButton;
		public ButtonViewPresenter[] ItemButtons;
	}
}
