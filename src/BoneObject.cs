/*
 * Serializable pairing of a humanoid bone id with its scene Transform.
 */
using System;
using UnityEngine;

[Serializable]
public class BoneObject
{
	public HumanBodyBones name;
	public Transform transform;
}
