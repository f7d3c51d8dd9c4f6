/*
 * Wraps Object.Instantiate with a cast, so callers get the argument's type back.
 */
using UnityEngine;

public static class UnityObjectExtensions
{
	public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
	{
		return (T)Object.Instantiate(original, position, rotation);
	}
}
