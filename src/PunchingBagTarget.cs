/*
 * Per-target record: a transform, a time, a completed flag and a HUD boxing target.
 */
using UnityEngine;

public class PunchingBagTarget {
	public bool completed;
	public float time;
	public Transform transform;
	public HUDBoxingTarget boxingTarget;
	
	public PunchingBagTarget(Transform tx, float t) {
		transform = tx;
		time = t;
	}
}
