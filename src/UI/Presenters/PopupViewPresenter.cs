namespace UI.Presenters
{
	/// <summary>
	/// A popup: a title, a message and up to two buttons. A prefab binds only the parts it has.
	/// </summary>
	public class PopupViewPresenter : BaseViewPresenter
	{
		public UILabel TitleLabel;
		public UILabel MessageLabel;
		public ButtonViewPresenter OkButton;
		public ButtonViewPresenter CancelButton;

		public void SetTexts(string title, string message)
		{
			if (TitleLabel != null)
			{
				TitleLabel.text = title ?? string.Empty;
				TitleLabel.gameObject.SetActive(!string.IsNullOrEmpty(title));
			}
			MessageLabel.text = message;
		}
	}
}
