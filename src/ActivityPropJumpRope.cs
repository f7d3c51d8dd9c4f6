/*
 * Runs a jump rope prop. It fixes two hilts to the player's hands, spins a rope axis every frame
 * and counts full turns. Run resets the axis, starts the speed at minSpeedPerSecond and raises it
 * by increaseSpeed per second up to maxSpeedPerSecond. Stop sets the speed to zero and marks the
 * rope Stopped. Update gives the rope angle a sign from the side of the player's facing plane the
 * handle point is on, and counts a turn when that sign goes from positive to negative. While the
 * rope is Moving, foot trigger hits go to the jump rope game state.
 */
using UnityEngine;
using PicoGames.QuickRopes;

public class ActivityPropJumpRope : ActivityProp {

	/// <summary>
	/// The rope is Ready until it passes 90 degrees or a collider leaves the trigger. It is then
	/// Moving until Stop.
	/// </summary>
	public enum RopeState
	{
		Ready,
		Moving,
		Stopped,
	}

	public	Vector3		RightHandPosition;
	public	Vector3		LeftHandPosition;
	public	Vector3		RightHandOrientation;
	public	Vector3		LeftHandOrientation;
	public	GameObject	RightHilt;
	public	GameObject	LeftHilt;
	public	GameObject	RightRopeOrigin;
	public	GameObject	LeftRopeOrigin;
	public	GameObject	RopeAxis;
	public	GameObject	RopeHandlePoint;
	public	RopeState	CurrentRopeState	{ get; private set; }
	
	public	int		Turns					{ get; private set; }
	public	float	Angle					{ get; private set; }
	public	float	SignedAngle				{ get; private set; }
	public	float	CurrentRopeSpeed		{
		get { return currentRopeSpeed; }
	}

	/// <summary>
	/// With these defaults the minimum and maximum are both 360, so the clamp holds the speed at
	/// one full turn per second.
	/// </summary>
	[DataBound]
	private	float	minSpeedPerSecond = 360.0f;
	[DataBound]
	private	float	maxSpeedPerSecond = 360.0f;
	[DataBound]
	private	float	increaseSpeed = 0.1f;

	private	float	currentRopeSpeed;
	private	float	currentIncreaseSpeed;

	private QuickRope ropeObject;
	private GameObject ropeQuickRope;
	private Plane playerPlane;
	private float lastRopeAngle;
	private GameStateJumpRope state;

	public	override void Awake() {
		base.Awake();

		Player player = Player.Instance;
		transform.position = player.transform.position;
		// This plane runs through the player and faces forward; its side test gives the rope angle
		// its sign.
		playerPlane = new Plane(player.transform.forward, player.transform.position);

		Transform rightHandTransform = null;
		if (player.TryGetBone(HumanBodyBones.RightHand, out rightHandTransform)) {
			RightHilt.transform.parent = rightHandTransform;
			RightHilt.transform.localPosition = RightHandPosition;
			RightHilt.transform.localRotation = Quaternion.Euler(RightHandOrientation);
		}

		Transform leftHandTransform = null;
		if (player.TryGetBone(HumanBodyBones.LeftHand, out leftHandTransform)) {
			LeftHilt.transform.parent = leftHandTransform;
			LeftHilt.transform.localPosition = LeftHandPosition;
			LeftHilt.transform.localRotation = Quaternion.Euler(LeftHandOrientation);
		}

		ForwardPhysicsEvent ropeEvents = GetComponentInChildren<ForwardPhysicsEvent>();
		if (ropeEvents != null)
		{
			ropeEvents.Target = gameObject;
		}
		state = GameStateManager.Instance.currentGameState as GameStateJumpRope;
	}

	public	override void OnDestroy() {
		base.OnDestroy();

		RightHilt.transform.parent = transform;
		LeftHilt.transform.parent = transform;
		RightHilt.SetActive(false);
		LeftHilt.SetActive(false);

		GameObject.Destroy(RightHilt);
		GameObject.Destroy(LeftHilt);
	}
	
	public void Start() {
		var handlePosition = RopeHandlePoint.transform.position;
		// The handle point is dropped to ground height (y = 0) once at start.
		handlePosition.y = 0;
		RopeHandlePoint.transform.position = handlePosition;
	}

	public void Update() {
		// After Stop the increase is zero, so the speed stays at zero instead of being clamped
		// back up to the minimum.
		if (currentIncreaseSpeed > 0.0f)
		{
			currentRopeSpeed = Mathf.Clamp(currentRopeSpeed + currentIncreaseSpeed * Time.deltaTime, minSpeedPerSecond, maxSpeedPerSecond);
		}
		RopeAxis.transform.Rotate(currentRopeSpeed * Time.deltaTime, 0, 0);
		// Unsigned, from 0 to 180 degrees, measured from the identity rotation that Run and Stop
		// set.
		Angle = Quaternion.Angle(RopeAxis.transform.rotation, Quaternion.identity);

		if ((CurrentRopeState == RopeState.Ready) && (Angle > 90))
		{
			CurrentRopeState = RopeState.Moving;
		}
		
		SignedAngle = Angle;
		if (!playerPlane.GetSide(RopeHandlePoint.transform.position))
		{
			SignedAngle *= -1;
		}
		// A turn counts when the handle moves from the front of the player plane to the back, for
		// example last 170 and now -175. A reading of exactly zero on either side counts nothing.
		if ((lastRopeAngle > 0) && (SignedAngle < 0))
		{
			Turns += 1;
		}
		lastRopeAngle = SignedAngle;
	}

	public	void OnTriggerEnter(Collider collider) {
		if (CurrentRopeState == RopeState.Moving)
		{
			state.OnPlayerFeetTrigger(collider);
		}
	}

	/// <summary>
	/// Leaving the trigger also starts Moving if the rope has not yet passed 90 degrees.
	/// </summary>
	public	void OnTriggerExit(Collider collider) {
		if (CurrentRopeState == RopeState.Ready)
		{
			CurrentRopeState = RopeState.Moving;
		}
	}

	public	override void Run() {
		currentIncreaseSpeed = increaseSpeed;

		currentRopeSpeed = minSpeedPerSecond;
		RopeAxis.transform.rotation = Quaternion.identity;
		CurrentRopeState = RopeState.Ready;
	}

	public	override void Stop() {
		currentIncreaseSpeed = 0.0f;
		currentRopeSpeed = 0.0f;
		RopeAxis.transform.rotation = Quaternion.identity;
		CurrentRopeState = RopeState.Stopped;
	}
}
