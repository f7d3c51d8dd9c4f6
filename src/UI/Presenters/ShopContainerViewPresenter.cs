namespace UI.Presenters
{
	/// <summary>
	/// A shop page: the scrolling list its items sit in.
	/// </summary>
	public class ShopContainerViewPresenter : BaseViewPresenter
	{
		public ScrollListViewPresenter ScrollListView;
	}
}
