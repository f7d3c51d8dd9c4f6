namespace UI.Presenters
{
	/// <summary>
	/// The shop: a carousel of item views per kind of item, and the restore purchases button.
	/// </summary>
	public class PopupShopViewPresenter : PopupViewPresenter
	{
		public ShopSubContainerViewPresenter FoodContainer;
		public ShopSubContainerViewPresenter PowerupsContainer;
		public ShopSubContainerViewPresenter CoinsContainer;
		public ShopSubContainerViewPresenter SpecialPacksContainer;
		public ShopSubContainerViewPresenter WardrobeContainer;
		public ButtonViewPresenter RestoreButton;
	}
}
