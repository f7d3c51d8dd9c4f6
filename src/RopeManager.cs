using UnityEngine;

/// <summary>
/// Places, turns and stretches the rope between the two hands so it keeps reaching toward the
/// rotation target.
/// </summary>
public class RopeManager : MonoBehaviour {

	public Transform rotationTarget;
	public Transform leftHand;
	public Transform rightHand;
	
	public Transform leftEnd;
	public Transform rightEnd;
	public Transform bottomEnd;

	float _defaultWidth;
	float _defaultLength;
	Vector3 _defaultRotation;
	Vector3 rotationVector;
	
	void Start ()
	{
		// The distance between two far ends of the rope '<-------->'
		_defaultWidth = (leftEnd.position - rightEnd.position).x;
		// The vector that is the default direction '|'
		_defaultRotation = bottomEnd.position - transform.position;
		_defaultLength = _defaultRotation.magnitude;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// The vector between the hands
		Vector3 connectingVector = leftHand.position - rightHand.position;
		// Middle point between leftHand and rightHand is the position of the rope
		Vector3 middle = rightHand.position + (connectingVector/2f);
		transform.position = middle;

		// Find the new rotation
		Vector3 targetScaled = rotationTarget.position;
		// Setting x to the rope's own x keeps the rotation in the y-z plane, which matches the
		// pitch-only Euler angle below.
		targetScaled.x = transform.position.x;
		rotationVector = targetScaled - transform.position;
		
		float rotationDirection = 1f;
		// Vector3.Angle has no sign, so the z side of the target picks which way to pitch.
		if (rotationVector.z > 0) {
			rotationDirection = -1f;
		}
		
		transform.rotation = Quaternion.Euler(rotationDirection * Vector3.Angle(_defaultRotation, rotationVector), 0, 0);

		// Determine the scaling applied according to the new size
		float scaleX = connectingVector.x / _defaultWidth;
		float scaleZ = rotationVector.magnitude / _defaultLength;
		Vector3 currentScale = new Vector3(scaleX, scaleZ, 1);
		transform.localScale = currentScale;
	}
}
