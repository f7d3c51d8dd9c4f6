// Stand-in for NGUI: TweenRotation, holds the Euler angles it turns between.
using UnityEngine;

public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void Sample(float t)
	{
		transform.localRotation = Quaternion.Euler(Vector3.Lerp(from, to, t));
	}
}
