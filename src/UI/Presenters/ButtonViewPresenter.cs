using System;

namespace UI.Presenters
{
	/// <summary>
	/// A clickable NGUI button. It sits on the object that carries the UIButton, receives NGUI's
	/// OnClick message and raises ButtonClicked. Label is the button's caption, when it has one.
	/// </summary>
	public class ButtonViewPresenter : BaseViewPresenter
	{
		public UIButton Button;
		public UILabel Label;

		public event EventHandler ButtonClicked;

		/// <summary>
		/// Popups reuse their buttons for one target at a time; this drops the handlers added for
		/// the previous one.
		/// </summary>
		public void RemoveClickHandlers()
		{
			ButtonClicked = null;
		}

		private void OnClick()
		{
			if (ButtonClicked != null)
			{
				ButtonClicked(this, EventArgs.Empty);
			}
		}
	}
}
