/*
 * Component exposing one public float, Reaction, for other code to read.
 */
using UnityEngine;

public class TouchReactionColliderData : MonoBehaviour
{
	public float Reaction;
}
