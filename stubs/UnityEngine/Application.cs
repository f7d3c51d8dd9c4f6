// Stand-in for the Unity engine: Application.
namespace UnityEngine
{
	/// <summary>
	/// Quit only logs and sets a host flag in this stub, where Unity's Quit shuts the player down.
	/// </summary>
	public static class Application
	{
		public static int targetFrameRate { get; set; } = -1;
		public static string persistentDataPath { get; internal set; } = "";

		public static void Quit()
		{
			Debug.Log("Application.Quit");
			UnityHost.QuitRequested = true;
		}
	}
}
