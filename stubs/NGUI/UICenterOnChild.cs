// Stand-in for NGUI: UICenterOnChild, keeps one active child of its object as the centred one.
using System.Collections.Generic;
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
	public GameObject centeredObject { get; private set; }

	/// <summary>
	/// Only centeredObject changes; nothing is moved, unlike NGUI, which springs the panel to it.
	/// </summary>
	public void Recenter()
	{
		List<GameObject> items = ActiveChildren();
		if (centeredObject == null || !items.Contains(centeredObject))
			centeredObject = items.Count > 0 ? items[0] : null;
	}

	internal void Step(int direction)
	{
		List<GameObject> items = ActiveChildren();
		if (items.Count == 0)
		{
			centeredObject = null;
			return;
		}
		int index = System.Math.Min(System.Math.Max(items.IndexOf(centeredObject) + direction, 0), items.Count - 1);
		centeredObject = items[index];
	}

	private List<GameObject> ActiveChildren()
	{
		List<GameObject> items = new List<GameObject>();
		foreach (Transform child in transform)
			if (child.gameObject.activeSelf)
				items.Add(child.gameObject);
		return items;
	}
}
