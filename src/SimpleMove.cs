using UnityEngine;

/// <summary>
/// Turns the item it sits on around its vertical axis while it is being placed; GenerateFood
/// switches it off once the item is on the plate.
/// </summary>
public class SimpleMove : MonoBehaviour
{
	public float DegreesPerSecond = 45f;

	public void Update()
	{
		transform.Rotate(0f, DegreesPerSecond * Time.deltaTime, 0f);
	}
}
