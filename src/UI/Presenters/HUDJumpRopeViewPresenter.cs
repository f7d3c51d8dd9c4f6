namespace UI.Presenters
{
	/// <summary>
	/// An activity HUD with a counter: the jumps of the round (the boxing HUD uses it for punches).
	/// CounterTextKey is the localization key of the counter's text.
	/// </summary>
	public class HUDJumpRopeViewPresenter : HUDActivityViewPresenter
	{
		public UILabel CounterLabel;
		public string CounterTextKey = "$hud.jumps.text";

		public void SetJumpsNumber(int jumps)
		{
			CounterLabel.text = string.Format(LocalizationManager.Instance.GetLocalizedEntry(CounterTextKey), jumps);
		}
	}
}
