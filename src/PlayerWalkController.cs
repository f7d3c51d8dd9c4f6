/*
 * Runs a tap-driven sleep sequence as a state machine in Update. Tapping a "Bed" collider turns
 * the character, walks it between two transforms, turns it back and lowers it onto the bed.
 * Tapping "PlayerDetector" while sleeping lands the character, walks it back and turns it around.
 * DelayBeforeWalk coroutines handle the timed steps by switching on whatever state holds when
 * their wait ends. An integer "SleepController" animator parameter selects each stage's animation.
 * The bed detector is off from the bed tap until the walk back starts, and the player detector is
 * on only during sleep.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerWalkController : MonoBehaviour
{

	/// <summary>
	/// InitialPlayerPosition is moved to the character's start position in Awake.
	/// </summary>
	public Transform InitialPlayerPosition, FinalPlayerPosition, bedDetecter, playerDetecter;
	public Animator playerAnimatorController;
	/// <summary>
	/// walkDistanceLerpValue is the shared interpolation factor, reset to 0 at the end of each walk
	/// and when waking.
	/// </summary>
	private float angleToBeRotated, distanceToBeWalked, walkDistanceLerpValue;

	[Range(0.1f, 5f)]
	public float rotateSpeed = 3f;
	[Range(0.1f, 5f)]
	public float walkSpeed = 3f;

	public State state = State.Idle;

	public enum State
	{
		Idle,
		RotatingTowardsBed,
		WalkTowadsBed,
		RotatingTowardsCamera,
		Sleeping,
		WalkTowadsInitialPos,
		LandOnFloor,
		WaitToWalk,
		RotateTowardsInitialPos
	}

	void Awake()
	{
		InitialPlayerPosition.position = gameObject.transform.position;
	}

	// Update is called once per frame
	void Update()
	{
		switch(state) {
			case State.Idle:
				if(Input.GetMouseButtonDown(0)) {
					RaycastHit hit;
					Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
					if(Physics.Raycast(ray, out hit) && hit.collider.tag == "Bed") {
						playerAnimatorController.SetInteger("SleepController", 1);
						// Target local yaw in degrees for facing the bed.
						angleToBeRotated = 225;
						DetectionController(bedDetecter, false);
						state = State.RotatingTowardsBed;
					}
				}

				// GetKey is true on every frame the key is held, so a coroutine starts each frame,
				// and each one sets the parameter back to 0 one second later.
				if(Input.GetKey(KeyCode.Space)) {
					playerAnimatorController.SetInteger("SleepController", 6);
					StartCoroutine(DelayForNotSleep(1f));
				}
				break;

			case State.RotatingTowardsBed:
				var rotateAngle = Rotate(angleToBeRotated);
				// Within 1 degree of the target. Even with zero delay the coroutine resumes on a
				// later frame, and it advances to WalkTowadsBed only if the state is still
				// RotatingTowardsBed.
				if(AngleDifference(angleToBeRotated, rotateAngle) < 1f) {
					StartCoroutine(DelayBeforeWalk(0f));
				}
				break;

			case State.WalkTowadsBed:
				// The factor grows by walkSpeed per second, so with walkSpeed 3 the walk takes
				// about 0.33 s.
				transform.position = Vector3.Lerp(InitialPlayerPosition.position, FinalPlayerPosition.position, walkDistanceLerpValue);
				walkDistanceLerpValue += walkSpeed * Time.deltaTime;
				if(walkDistanceLerpValue >= 1f) {
					angleToBeRotated = 0;
					state = State.RotatingTowardsCamera;
					playerAnimatorController.SetInteger("SleepController", 2);
					walkDistanceLerpValue = 0;
				}
				break;

			case State.RotatingTowardsCamera:
				var rotate = Rotate(angleToBeRotated);
				if(AngleDifference(angleToBeRotated, rotate) < 1f) {
					// The state changes at once, so when the coroutine resumes 0.5 s later it
					// takes the Sleeping branch and enables the player detector.
					StartCoroutine(DelayBeforeWalk(0.5f));
					state = State.Sleeping;
				}
				// Eases y toward 0.65 with a factor that starts at 0 and grows slowly.
				transform.position = Vector3.Lerp(transform.position, new Vector3(transform.position.x, 0.65f, transform.position.z), walkDistanceLerpValue);
				walkDistanceLerpValue += 0.1f * Time.deltaTime;
				break;

			case State.Sleeping:
				if(Input.GetMouseButtonDown(0)) {
					RaycastHit hit;
					Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
					if(Physics.Raycast(ray, out hit) && hit.collider.tag == "PlayerDetector") {
						playerAnimatorController.SetInteger("SleepController", 3);
						DetectionController(playerDetecter, false);
						// The wait ends in the LandOnFloor branch, which snaps y to 0 and chains
						// another 0.5 s wait into WaitToWalk.
						StartCoroutine(DelayBeforeWalk(2f));
						state = State.LandOnFloor;
						walkDistanceLerpValue = 0;
					}
				}
				break;

			case State.WalkTowadsInitialPos:
				// Interpolating from the current position each frame makes the walk ease out
				// toward the start.
				transform.position = Vector3.Lerp(transform.position, InitialPlayerPosition.position, walkDistanceLerpValue);
				walkDistanceLerpValue += walkSpeed * Time.deltaTime;
				if(walkDistanceLerpValue >= 1f) {
					playerAnimatorController.SetInteger("SleepController", 5);
					angleToBeRotated = 0;
					state = State.RotateTowardsInitialPos;
					walkDistanceLerpValue = 0;
				}
				break;

			case State.RotateTowardsInitialPos:
				var angle = Rotate(angleToBeRotated);
				if(AngleDifference(angleToBeRotated, angle) < 1f) {
					state = State.Idle;
				}
				break;
		}
	}

	IEnumerator DelayForNotSleep(float sec)
	{
		yield return new WaitForSeconds(sec);
		playerAnimatorController.SetInteger("SleepController", 0);
	}

	IEnumerator DelayBeforeWalk(float sec)
	{
		yield return new WaitForSeconds(sec);
		switch(state) {

			case State.WaitToWalk:
				state = State.WalkTowadsInitialPos;
				DetectionController(bedDetecter, true);
				break;

			case State.RotatingTowardsBed:
				state = State.WalkTowadsBed;
				break;

			case State.Sleeping:
				DetectionController(playerDetecter, true);
				break;

			case State.LandOnFloor:
				playerAnimatorController.SetInteger("SleepController", 4);
				transform.position = new Vector3(transform.position.x, 0f, transform.position.z);
				StartCoroutine(DelayBeforeWalk(0.5f));
				state = State.WaitToWalk;
				break;
		}
	}

	/// <summary>
	/// Wraps the difference once into [-180, 180] and takes its absolute value. Example: 350 and 10
	/// give 340, then -20, then 20.
	/// </summary>
	private float AngleDifference(float angleA, float angleB)
	{
		float difference = angleA - angleB;
		if(difference < -180) difference += 360;
		if(difference > 180) difference -= 360;
		return Mathf.Abs(difference);
	}
	/// <summary>
	/// LerpAngle takes the shorter way around, and the new yaw is returned so the caller can test
	/// it against the target.
	/// </summary>
	float Rotate(float angleToBeRotated)
	{
		Vector3 angle = transform.localEulerAngles;
		angle.y = Mathf.LerpAngle(angle.y, angleToBeRotated, rotateSpeed * Time.deltaTime);
		transform.localEulerAngles = angle;
		return angle.y;
	}

	void DetectionController(Transform detectionObj, bool active)
	{
		detectionObj.gameObject.SetActive(active);
	}

	/// <summary>
	/// Moves from `from` toward `to` by at most speed × deltaTime and assigns the result; the
	/// position read first is overwritten.
	/// </summary>
	void SmoothMovePlayer(Transform player, Vector3 from, Vector3 to, float speed)
	{

		Vector3 position = player.transform.position;
		position = Vector3.MoveTowards(from, to, speed * Time.deltaTime);
		player.transform.position = position;
	}
}
