/*
 * Each frame, moves the reflection probe to the player and re-renders it.
 */
using UnityEngine;

public class RealtimeReflection : MonoBehaviour {

	public ReflectionProbe probe;
	
	void Update () {
		probe.transform.position = Player.Instance.transform.position;

		probe.RenderProbe();
	}
}
