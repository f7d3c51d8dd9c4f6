namespace UI
{
	/// <summary>
	/// HUD elements a tutorial can ask a controller for through GetButtonElement.
	/// </summary>
	public enum UIButtonType
	{
		ActivityStopButton,
		TreadmillMetersButton,
		JumpRopeButton
	}
}
