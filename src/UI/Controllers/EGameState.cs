namespace UI.Controllers
{
	/// <summary>
	/// The rooms the game-states HUD switches between.
	/// </summary>
	public enum EGameState
	{
		Bedroom,
		Gym,
		Kitchen
	}
}
