namespace UI.Presenters
{
	/// <summary>
	/// The yoga HUD: only the stop and tutorial buttons of every activity HUD.
	/// </summary>
	public class HUDYogaViewPresenter : HUDActivityViewPresenter
	{
	}
}
