// Stand-in for the Unity engine: UnityHost, the entry the host (and the tests) drive the engine through.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class UnityHost
	{
		public static string DataFolder => Application.persistentDataPath;
		public static string ResourcesFolder => Path.Combine(AppContext.BaseDirectory, "Resources");
		public static string GameDataFolder => Path.Combine(AppContext.BaseDirectory, "data");
		public static bool QuitRequested { get; internal set; }
		// In the background the player runs no frames, as on a phone.
		private static bool paused;

		// Clears the whole world and starts again on the save folder dataFolder.
		public static void Boot(string dataFolder)
		{
			World.Reset();
			Resources.Reset();
			Time.now = 0;
			Input.Reset();
			LayerMask.Reset();
			SceneManager.activeScene = SceneManager.BootScene;
			QuitRequested = false;
			paused = false;
			Directory.CreateDirectory(dataFolder);
			Application.persistentDataPath = Path.GetFullPath(dataFolder);
			PlayerPrefs.Load(Application.persistentDataPath);
		}

		public static void Frame()
		{
			if (!paused)
				World.RunFrame();
		}

		public static void Post(Action action)
		{
			lock (World.posted)
				World.posted.Add(action);
		}

		// The newest active object of that name (a path "a/b" works too) gets OnClick.
		public static bool Click(string name)
		{
			GameObject go = Newest(name);
			if (go == null)
				return false;
			go.Send("OnClick", null, false, false);
			return true;
		}

		// A finger down next frame and up the one after, on the collider of the newest active object of that
		// name (or of its children), at the object's screen point.
		public static bool Tap(string name)
		{
			GameObject go = Newest(name);
			if (go == null)
				return false;
			Collider collider = go.GetComponent<Collider>() ?? go.GetComponentInChildren<Collider>();
			Camera camera = Camera.main;
			Vector3 screen = camera != null ? camera.WorldToScreenPoint(go.transform.position) : new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
			Input.Tap(collider, screen);
			return true;
		}

		public static void Key(string keyName)
		{
			if (Enum.TryParse(keyName, true, out KeyCode key))
				Input.Key(key);
			else
				Debug.LogWarning("Unknown key " + keyName);
		}

		public static void Pause(bool paused)
		{
			UnityHost.paused = paused;
			World.SendToAll("OnApplicationPause", paused, true);
		}

		// OnApplicationQuit, then every object is destroyed (OnDisable, OnDestroy), as Unity does.
		public static void Quit()
		{
			World.SendToAll("OnApplicationQuit", null, false);
			World.Reset();
		}

		private static GameObject Newest(string name)
		{
			List<GameObject> live = World.LiveObjects();
			for (int i = live.Count - 1; i >= 0; i--)
				if (World.PathMatches(live[i], name))
					return live[i];
			return null;
		}
	}
}
