/*
 * Attaches two dumbbell objects to the player's hand bones when the prop wakes, and keeps them
 * hidden until ShowDumbbells(true) is called. Each dumbbell gets an inspector-set local offset and
 * Euler rotation relative to its hand. On destroy the dumbbells are moved back under the prop,
 * hidden and destroyed. ShowVFX spawns a short-lived smoke effect at each dumbbell's current
 * position.
 */
using UnityEngine;


public class ActivityPropDumbbell : ActivityProp {

	public	Vector3		RightHandPosition;
	public	Vector3		LeftHandPosition;
	public	Vector3		RightHandOrientation;
	public	Vector3		LeftHandOrientation;
	public	GameObject	RightDumbbell;
	public	GameObject	LeftDumbbell;

	public	GameObject	SmokeEffect;

	public  override void Awake() {
		base.Awake();

		Player player = Player.Instance;
		transform.position = player.transform.position;

		Transform rightHand = null;
		// If the bone lookup fails, that dumbbell stays under the prop with its prefab placement.
		if (player.TryGetBone(HumanBodyBones.RightHand, out rightHand)) {
			RightDumbbell.transform.parent = rightHand;
			RightDumbbell.transform.localPosition = RightHandPosition;
			RightDumbbell.transform.localRotation = Quaternion.Euler(RightHandOrientation);
		}

		Transform leftHand = null;
		if (player.TryGetBone(HumanBodyBones.LeftHand, out leftHand)) {
			LeftDumbbell.transform.parent = leftHand;
			LeftDumbbell.transform.localPosition = LeftHandPosition;
			LeftDumbbell.transform.localRotation = Quaternion.Euler(LeftHandOrientation);
		}

		ShowDumbbells(false);
	}

	public	override void OnDestroy() {
		base.OnDestroy();

		// The dumbbells hang under the hand bones rather than under this object, so they are
		// pulled back and destroyed here.
		RightDumbbell.transform.parent = transform;
		LeftDumbbell.transform.parent = transform;
		ShowDumbbells(false);

		GameObject.Destroy(RightDumbbell);
		GameObject.Destroy(LeftDumbbell);
	}

	public void Update() {

	}

	public	override void Run() {
	}

	public	override void Stop() {
	}

	public void ShowVFX() {
		GameObject rightSmoke = Instantiate(SmokeEffect, RightDumbbell.transform.position, Quaternion.identity) as GameObject;
		GameObject leftSmoke = Instantiate(SmokeEffect, LeftDumbbell.transform.position, Quaternion.identity) as GameObject;

		// Each smoke instance removes itself two seconds after it is spawned.
		GameObject.Destroy(rightSmoke, 2.0f);
		GameObject.Destroy(leftSmoke, 2.0f);
	}

	public	void ShowDumbbells(bool show) {
		RightDumbbell.SetActive(show);
		LeftDumbbell.SetActive(show);
	}

}
