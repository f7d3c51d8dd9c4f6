/*
 * GameObject helpers that walk the transform hierarchy recursively: they set a layer on an object
 * and its descendants, find a descendant by name, and get or add a component.
 */
using UnityEngine;

public static class GameObjectExtensions
{
	public static void SetLayerRecursively(this GameObject go, int layer)
	{
		go.layer = layer;
		foreach (Transform child in go.transform)
		{
			child.gameObject.SetLayerRecursively(layer);
		}
	}

	/// <summary>
	/// The first descendant named name, depth first; null if there is none.
	/// </summary>
	public static Transform FindChild(this GameObject go, string name)
	{
		foreach (Transform child in go.transform)
		{
			if (child.name == name)
			{
				return child;
			}
			// A child's subtree is searched before its later siblings, so a deep match wins over a
			// shallower one further along.
			Transform found = child.gameObject.FindChild(name);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	public static T AddComponentIfNotFound<T>(this GameObject go) where T : Component
	{
		T component = go.GetComponent<T>();
		if (component == null)
		{
			component = go.AddComponent<T>();
		}
		return component;
	}
}
