using UnityEngine;

/// <summary>
/// Instance is the live component of type T in the scene, looked up on first use and again after it
/// was destroyed; null while there is none. Subclasses keep their own Awake.
/// </summary>
public class MonoBehaviourSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T instance;

	public static T Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<T>();
			}
			return instance;
		}
	}
}
