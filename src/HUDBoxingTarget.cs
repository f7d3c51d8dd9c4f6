using UnityEngine;

/// <summary>
/// A punching-bag marker on the HUD: its ring, tinted with the target colour, closes in over the
/// time the player has to hit it. A hit hides the ring while the marker bounces away.
/// </summary>
public class HUDBoxingTarget : MonoBehaviour
{
	public Renderer Ring;

	private float totalTime;
	private float remainingTime;

	public void SetTarget(float time, Color color)
	{
		totalTime = time;
		remainingTime = time;
		Ring.material.color = color;
		Ring.transform.localScale = Vector3.one;
		SetVisible(true);
	}

	public void SetVisible(bool visible)
	{
		Ring.gameObject.SetActive(visible);
	}

	public void Update()
	{
		if (remainingTime > 0f)
		{
			remainingTime -= Time.deltaTime;
			Ring.transform.localScale = Vector3.one * Mathf.Clamp01(remainingTime / totalTime);
		}
	}
}
