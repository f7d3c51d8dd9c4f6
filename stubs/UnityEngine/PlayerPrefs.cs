// Stand-in for the Unity engine: PlayerPrefs (kept in <save folder>/PlayerPrefs.json, written on every change).
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		private class Store
		{
			public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
			public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
		}

		private static Store store = new Store();
		private static string file;

		internal static void Load(string folder)
		{
			file = Path.Combine(folder, "PlayerPrefs.json");
			store = File.Exists(file) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(file)) ?? new Store() : new Store();
		}

		public static bool HasKey(string key)
		{
			return store.ints.ContainsKey(key) || store.floats.ContainsKey(key) || store.strings.ContainsKey(key);
		}

		public static int GetInt(string key)
		{
			return store.ints.TryGetValue(key, out int v) ? v : 0;
		}

		public static float GetFloat(string key)
		{
			return store.floats.TryGetValue(key, out float v) ? v : 0f;
		}

		public static string GetString(string key)
		{
			return store.strings.TryGetValue(key, out string v) ? v : "";
		}

		public static void SetInt(string key, int value)
		{
			Remove(key);
			store.ints[key] = value;
			Save();
		}

		public static void SetFloat(string key, float value)
		{
			Remove(key);
			store.floats[key] = value;
			Save();
		}

		public static void SetString(string key, string value)
		{
			Remove(key);
			store.strings[key] = value;
			Save();
		}

		public static void DeleteKey(string key)
		{
			Remove(key);
			Save();
		}

		public static void DeleteAll()
		{
			store = new Store();
			Save();
		}

		public static void Save()
		{
			// Until Load has named a file, changes stay only in memory, whereas Unity's
			// PlayerPrefs persists without such a step.
			if (file != null)
				File.WriteAllText(file, JsonSerializer.Serialize(store, new JsonSerializerOptions { WriteIndented = true }));
		}

		private static void Remove(string key)
		{
			store.ints.Remove(key);
			store.floats.Remove(key);
			store.strings.Remove(key);
		}
	}
}
