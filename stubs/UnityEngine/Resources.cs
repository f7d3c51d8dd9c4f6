// Stand-in for the Unity engine: Resources (prefab files, text files, blank placeholders for art).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		private static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		// Every asset of that type in the folder, one per file name.
		public static T[] LoadAll<T>(string path) where T : Object
		{
			path = (path ?? "").Replace('\\', '/').Trim('/');
			string folder = Path.Combine(UnityHost.ResourcesFolder, path);
			if (!Directory.Exists(folder))
				return new T[0];
			List<T> assets = new List<T>();
			foreach (string name in new SortedSet<string>(Array.ConvertAll(Directory.GetFiles(folder), Path.GetFileNameWithoutExtension)))
			{
				T asset = Load<T>(path + "/" + name);
				if (asset != null)
					assets.Add(asset);
			}
			return assets.ToArray();
		}

		public static ResourceRequest LoadAsync<T>(string path) where T : Object
		{
			return new ResourceRequest(path, typeof(T));
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			// Nothing is unloaded here; Unity frees assets that nothing references.
			return new AsyncOperation(null);
		}

		internal static void Reset()
		{
			foreach (Object asset in cache.Values)
			{
				if (asset is GameObject go)
					MarkTree(go);
				else if (asset is not null)
					asset.destroyed = true;
			}
			cache.Clear();
		}

		private static void MarkTree(GameObject go)
		{
			World.MarkDestroyed(go);
			foreach (Transform child in go.transform.children)
				MarkTree(child.gameObject);
		}

		// GameObject (or a component of it): <path>.prefab, or a blank placeholder object when there is no
		// prefab file. TextAsset: <path>.txt, .json or .bytes. Any other asset: a blank placeholder.
		internal static Object Load(string path, Type type)
		{
			path = (path ?? "").Replace('\\', '/').Trim('/');
			string file = Path.Combine(UnityHost.ResourcesFolder, path);
			string shortName = path.Substring(path.LastIndexOf('/') + 1);
			if (type == typeof(GameObject) || type == typeof(Object) || typeof(Component).IsAssignableFrom(type) || type.IsInterface)
			{
				// With no prefab file this still yields an object, where Unity's Resources.Load
				// returns null for a path holding no asset.
				GameObject go = (GameObject)Cached("GameObject|" + path, () =>
					File.Exists(file + ".prefab") ? PrefabLoader.Load(file + ".prefab", shortName) : new GameObject(shortName, true));
				return type == typeof(GameObject) || type == typeof(Object) ? go : go.GetComponent(type);
			}
			if (type == typeof(TextAsset))
			{
				return Cached("TextAsset|" + path, () =>
				{
					foreach (string ext in new[] { ".txt", ".json", ".bytes" })
						if (File.Exists(file + ext))
							return new TextAsset(File.ReadAllText(file + ext)) { name = shortName };
					return null;
				});
			}
			if (type.IsAbstract || !typeof(Object).IsAssignableFrom(type))
				return null;
			// Any other concrete type likewise gets a blank object with no file behind it, where
			// Unity gives null.
			return Cached(type.FullName + "|" + path, () =>
			{
				Object placeholder = (Object)World.Create(type);
				placeholder.name = shortName;
				return placeholder;
			});
		}

		private static Object Cached(string key, Func<Object> load)
		{
			if (!cache.TryGetValue(key, out Object asset))
			{
				asset = load();
				cache[key] = asset;
			}
			return asset;
		}
	}
}
