/*
 * Moves the animated object in a straight line from where it stood on state entry to the position
 * of a scene object found by name, driven by the state's normalized time between two match times.
 * On exit it snaps to the end point; with no target found, the end equals the start, so the object
 * stays put.
 */
using UnityEngine;

public class StateMachineReachTarget : StateMachineBehaviour {

	public string targetName;

	[Range(0, 1)]
	public float matchStartTime;
	[Range(0, 1)]
	public float matchEndTime;

	private GameObject target;
	private Vector3 startPosition;
	private Vector3 endPosition;

	private void DrawAxis(Transform origin)
	{
	}

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if(!string.IsNullOrEmpty(targetName))
		{
			// With an empty targetName, the target from an earlier entry is kept.
			target = GameObject.Find(targetName);
		}

		startPosition = animator.transform.position;
		endPosition = target != null ? target.transform.position : startPosition;

	}

	// Called on every Update() while the current state is active.
	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		DrawAxis(animator.transform);
		if(target != null)
		{
		    float t = Mathf.Clamp01(stateInfo.normalizedTime.Map(matchStartTime, matchEndTime, 0.0f, 1.0f));
		    animator.transform.position = Vector3.Lerp(startPosition, endPosition, t);
		}
	}

	// Called when exiting a state
	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// Snaps to the exact end even if the state is left before the match window completes.
		animator.transform.position = endPosition;
	}
}
