/*
 * Keeps a list of idle instances for each prefab and a map from each live spawned instance back to
 * its prefab. Spawn takes the newest idle instance or instantiates a new one. Recycle uses the map
 * to return the instance to its prefab's list. The pool object is created on first use, survives
 * scene loads, and is recreated after it has been destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reuses instances of prefab components. Spawned and recycled instances live under the pool's
/// object (singleton), which callers may move, e.g. under the UI camera. Recycled instances are
/// inactive until spawned again; recycling something that did not come from the pool destroys it.
/// </summary>
public static class ObjectPool
{
	private static GameObject poolObject;
	private static Dictionary<Component, List<Component>> pooled = new Dictionary<Component, List<Component>>();
	private static Dictionary<Component, Component> spawned = new Dictionary<Component, Component>();

	public static GameObject singleton
	{
		get
		{
			if (poolObject == null)
			{
				// A new pool object means the old one is gone, along with the instances parented
				// under it, so both maps are emptied of those references.
				poolObject = new GameObject("ObjectPool");
				Object.DontDestroyOnLoad(poolObject);
				pooled.Clear();
				spawned.Clear();
			}
			return poolObject;
		}
	}

	public static void CreatePool<T>(T prefab, int initialPoolSize) where T : Component
	{
		List<Component> list = Pool(prefab);
		// Only tops the list up to initialPoolSize; a pool that is already that large or larger
		// gains nothing.
		while (list.Count < initialPoolSize)
		{
			T instance = Object.Instantiate<T>(prefab);
			instance.transform.parent = singleton.transform;
			instance.gameObject.SetActive(false);
			list.Add(instance);
		}
	}

	public static T Spawn<T>(T prefab, Vector3 position, Quaternion rotation) where T : Component
	{
		List<Component> list = Pool(prefab);
		T instance = null;
		// Takes instances from the end of the list, so removing them is cheap. Entries that read
		// as null because they were destroyed while idle are dropped and skipped.
		while (instance == null && list.Count > 0)
		{
			instance = (T)list[list.Count - 1];
			list.RemoveAt(list.Count - 1);
		}
		if (instance == null)
		{
			instance = Object.Instantiate<T>(prefab);
		}

		instance.transform.parent = singleton.transform;
		instance.transform.position = position;
		instance.transform.rotation = rotation;
		instance.gameObject.SetActive(true);
		// Records the prefab so that Recycle knows which list gets the instance back.
		spawned[instance] = prefab;
		return instance;
	}

	public static void Recycle<T>(T obj) where T : Component
	{
		if (obj == null)
		{
			return;
		}

		Component prefab;
		if (spawned.TryGetValue(obj, out prefab))
		{
			spawned.Remove(obj);
			obj.gameObject.SetActive(false);
			obj.transform.parent = singleton.transform;
			Pool(prefab).Add(obj);
		}
		else if (!IsPooled(obj))
		{
			// Reached only for objects that are neither spawned nor idle. A second Recycle of the
			// same instance finds it pooled and does nothing.
			Object.Destroy(obj.gameObject);
		}
	}

	/// <summary>
	/// The first request for a prefab creates its empty list.
	/// </summary>
	private static List<Component> Pool(Component prefab)
	{
		List<Component> list;
		if (!pooled.TryGetValue(prefab, out list))
		{
			list = new List<Component>();
			pooled[prefab] = list;
		}
		return list;
	}

	private static bool IsPooled(Component obj)
	{
		foreach (List<Component> list in pooled.Values)
		{
			if (list.Contains(obj))
			{
				return true;
			}
		}
		return false;
	}
}
