// Stand-in for the Unity engine: SceneManager and Scene (scenes hold nothing; loading one clears the objects not kept).
namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		internal Scene(bool isLoaded)
		{
			this.isLoaded = isLoaded;
		}

		public bool isLoaded { get; }
	}

	public static class SceneManager
	{
		internal const string BootScene = "Boot";
		internal static string activeScene = BootScene;

		public static Scene GetSceneByName(string name)
		{
			return new Scene(name == activeScene);
		}

		// Finishes on the next frame: destroys every root object not kept with DontDestroyOnLoad.
		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			return new AsyncOperation(() =>
			{
				foreach (GameObject go in World.objects.ToArray())
					if (!go.destroyed && go.transform.parentTransform is null && !go.keep)
						World.DestroyNow(go);
				activeScene = sceneName;
				Debug.Log("Scene " + sceneName + " loaded");
			});
		}
	}
}
