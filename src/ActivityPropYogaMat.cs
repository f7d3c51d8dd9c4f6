/*
 * Yoga mat prop that only exposes a player position object set in the inspector.
 */
using UnityEngine;

public class ActivityPropYogaMat : ActivityProp {
	public GameObject PlayerPosition;
}
