namespace UI.Presenters
{
	/// <summary>
	/// An activity HUD with only the stop and tutorial buttons (yoga, dumbbells).
	/// </summary>
	public class HUDYogaViewPresenter : HUDActivityViewPresenter
	{
	}
}
