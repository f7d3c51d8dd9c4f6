namespace UI.Controllers
{
	/// <summary>
	/// FADE_IN covers the screen with the fade colour, FADE_OUT uncovers it.
	/// </summary>
	public enum FadeState
	{
		FADE_IN,
		FADE_OUT
	}
}
