/*
 * Runs the punching bag targets. It picks random target points on the bag, times them, checks
 * screen touches against them and draws pooled HUD markers over them. GenerateBagMarkers picks a
 * punch type and that many targets, spaced apart on screen, with a time limit cut by the current
 * streak. CheckTargetsHit marks touched targets complete and clears the set once all are hit.
 * SetTargetsMissed flags a timed-out set for CheckTargetsExpired. OnGUI spawns and places one
 * marker per target, ClearTargetInfo animates the markers back into the pool, and Run and Stop
 * fade the bag material's alpha.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using UI;

public class ActivityPropPunchingBag : ActivityProp {

    public	MeshRenderer	BagRenderer;
	public	Collider		BagCollier;
	public	GameObject		BottomAnchor;
	public	GameObject		BagObject;
	public	List<Transform>	TargetList;
    public  HUDBoxingTarget BoxingTarget;
    public  Color           BoxingTargetColor;

	[DataBound]
	private float			timePerTarget = 0.5f;
	[DataBound]
	private float			percentTimePerTarget = 0.5f;
	[DataBound]
	private float			streakTimeReduction = 0.05f;
	[DataBound]
	private float			targetSizeScreenPercentage = 10.0f;			// In increments of 10, aka 20 -> 5%.
	[DataBound]
	private AnimationConstants.PunchType unlockedPunches;

	/// <summary>
	/// Holds the punch type, timer, expiry flag and target list that every method below reads or
	/// resets.
	/// </summary>
	private	PunchingBagTargetInfo	currentInfo				= new PunchingBagTargetInfo(AnimationConstants.PunchType.Jab);
	private	int						currentStreak			= 0;

	private Sound					chainSound;
	private Material				bagRendererMaterial;

	public	override void Awake() {
		base.Awake();
        // Pool of five HUD markers; the pool root is moved under the UI camera with unit scale.
        ObjectPool.CreatePool<HUDBoxingTarget>(BoxingTarget, 5);
        ObjectPool.singleton.transform.parent = GameObject.Find("UICamera").transform;
        ObjectPool.singleton.transform.localScale = Vector3.one;
		chainSound = SoundManager.Instance.PlayFX("FX/Cadena Loop", 0.3f, true, 0);
		// Reading material gives this renderer its own copy, which OnDestroy destroys.
		bagRendererMaterial = BagRenderer.material;
	}

	public override void OnDestroy() {
		base.OnDestroy();
		Destroy(bagRendererMaterial);
		bagRendererMaterial = null;
	}

	public void Update() {
		currentInfo.Update();
	}

	public	override void Run() {
		currentStreak = 0;
		// Stopping by name first keeps two fades from fighting over the alpha; the named start is
		// what lets the named stop find it.
		StopCoroutine("FadeBag");
		StartCoroutine("FadeBag", 0.8f);
	}

	public	override void Stop() {
		ClearTargetInfo();
		StopCoroutine("FadeBag");
		StartCoroutine("FadeBag", 1.0f);
		if(chainSound != null)
		{
		chainSound.Stop(0.3f);
		chainSound = null;
		}
	}

	private IEnumerator FadeBag(float targetAlpha)
	{
		float time = 0;
		Color initialColor = bagRendererMaterial.color;
		Color targetColor = initialColor;
		targetColor.a = targetAlpha;
		// Color.Lerp clamps t at 1, so once time reaches 1 the alpha lands exactly on targetAlpha
		// and the loop ends. With a 0.02 fixed step that takes about 50 steps.
		while(bagRendererMaterial.color.a != targetAlpha)
		{
			bagRendererMaterial.color = Color.Lerp(initialColor, targetColor, time);
			time += Time.fixedDeltaTime;
			yield return new WaitForFixedUpdate();
		}
		yield return null;
	}
	
	public int GenerateBagMarkers() {
		ClearTargetInfo();

		// Example: with unlockedPunches cast to 2, the value is 1 to 3. That value is both the
		// number of targets and, minus one, the punch type.
		int randomPunchType		= Random.Range(1, ((int)unlockedPunches) + 2);					// This adds 1 since ranges are exlusive for ints, then another 1 for the 0-indexed enum.
		// With the default of 10, a target's radius is a tenth of the screen width.
		float screenTargetSize	= Screen.width / targetSizeScreenPercentage;
		// Example with defaults, two targets and a streak of 2: 0.5 + 2*0.5*0.5 - 0.05*2 = 0.9
		// seconds. The streak takes off at most timePerTarget.
		float newTime			= timePerTarget + (randomPunchType * timePerTarget * percentTimePerTarget) - Mathf.Min(streakTimeReduction * currentStreak, timePerTarget);		// Time per current targets....

		currentInfo.punchType = (AnimationConstants.PunchType) (randomPunchType - 1);
		currentInfo.SetTime(newTime);
		Utils.DebugLog.Info("[ActivityPropPunchingBag] Created info with punch "+currentInfo.punchType+" and timeout "+currentInfo.totalTime);

		int fails = 0;
		// Picks random points until there are enough targets. A candidate closer than two radii to
		// an existing target is rejected. After ten rejections in a row closeness is ignored, so
		// the loop cannot run forever, but a point may then be reused.
		while(currentInfo.currentTargets.Count < randomPunchType) {
			bool canAdd = true;
			int randomLocation			= Random.Range(0, TargetList.Count);
			Transform possibleTarget	= TargetList[randomLocation];
			Vector3 possibleTargetScreen = Camera.main.WorldToScreenPoint(possibleTarget.position);

			foreach(PunchingBagTarget target in currentInfo.currentTargets) {
				Vector3 targetScreen = Camera.main.WorldToScreenPoint(target.transform.position);
				float distance = Vector2.Distance(possibleTargetScreen, targetScreen);
				if(distance < (screenTargetSize * 2) && fails < 10) {
					Utils.DebugLog.Info("[ActivityPropPunchingBag] Target "+possibleTarget+" was too close to existing target "+target+". Failed "+fails+" times.");
					canAdd = false;
					fails++;
					break;
				}
			}

			// Passescs at the end of the loop, since we want to check to see if the target is too close to any other current targets before we add it.
			if(canAdd) {
				// Each target gets the full time limit for its marker countdown.
				currentInfo.currentTargets.Add(new PunchingBagTarget(possibleTarget, currentInfo.totalTime));
				Utils.DebugLog.Info("[ActivityPropPunchingBag] Marker on "+possibleTarget.name);
				fails = 0;
			}
		}

		return currentInfo.currentTargets.Count;
	}

	public bool CheckTargetsHit(Vector2 touchScreenPosition, out PunchingBagHitResult result) {
		result = null;
		// An expired set accepts no hits until it is cleared.
		if(!currentInfo.expired) {
            int hitTargets = 0;
			bool atLeastOneHit = false;
			// Targets already completed count toward the total without being tested again.
			foreach(PunchingBagTarget target in currentInfo.currentTargets) {
				if(target.completed) {
					hitTargets++;
				} else {
					Vector3 targetLocation			= Camera.main.WorldToScreenPoint(target.transform.position);
					float distance					= Vector2.Distance(targetLocation, touchScreenPosition);
					float desiredScreenTargetSize	= Screen.width / targetSizeScreenPercentage;
					// A touch counts when it falls within one radius of the target's screen
					// position.
					if(distance < desiredScreenTargetSize) {
						hitTargets++;
						atLeastOneHit = true;
						target.completed = true;
						Utils.DebugLog.Info("[ActivityPropPunchingBag] Hit marker "+hitTargets+" of "+currentInfo.currentTargets.Count);
                        target.boxingTarget.SetVisible(false);
                    }

                    Utils.DebugLog.Info("[ActivityPropPunchingBag] Touch distance "+distance);
				}
			}

			if(atLeastOneHit) {
				// currentTime divided by totalTime, passed along in the hit result.
				float percentHit = currentInfo.currentTime / currentInfo.totalTime;
                result = new PunchingBagHitResult(currentInfo.punchType, percentHit);

                if (hitTargets == currentInfo.currentTargets.Count)
                {
                    // Once every target is complete the set is cleared, so CheckTargetsExist
                    // returns false until the next GenerateBagMarkers call.
                    ClearTargetInfo(true);
                    Utils.DebugLog.Info("[ActivityPropPunchingBag] cleared target info");
                }
                return true;
			}

		}

		return false;
	}

	/// <summary>
	/// True after SetTargetsMissed or expiry while targets remain, which lets the caller count a
	/// miss.
	/// </summary>
	public bool CheckTargetsExpired() {
		return (currentInfo.expired && currentInfo.currentTargets.Count > 0);
	}

	public bool CheckTargetsExist() {
		return (!currentInfo.expired && currentInfo.currentTargets.Count > 0);
	}

	public void ClearTargetInfo(bool valid = false) {
		currentInfo.expired = false;
		currentInfo.currentTime = 0;
		// Each marker plays a short scale bounce in TargetAnimation, which returns it to the pool.
		for(int i = 0; i < currentInfo.currentTargets.Count; ++i)
        {
            if (currentInfo.currentTargets[i].boxingTarget != null)
            {
				if (currentInfo.currentTargets[i].boxingTarget != null)
                {
					StartCoroutine(TargetAnimation(currentInfo.currentTargets[i].boxingTarget, 1.0f, 1.3f));
                }else{
			        ObjectPool.Recycle<HUDBoxingTarget>(currentInfo.currentTargets[i].boxingTarget);
                }
            
				currentInfo.currentTargets[i].boxingTarget = null;
            }
		}
        currentInfo.currentTargets.Clear();
	}

	public void SetTargetsMissed() {
		// The targets are kept so CheckTargetsExpired can report them; ClearTargetInfo resets the
		// flag.
		currentInfo.currentTime = 0;
		currentInfo.expired = true;
	}

	/// <summary>
	/// The streak shortens the time limit of the next set in GenerateBagMarkers.
	/// </summary>
	public void SetStreak(int streak) {
		currentStreak = streak;
	}

    private void OnGUI()
    {
        // Markers are created here on the first GUI pass after a set is generated.
        if (!currentInfo.expired)
        {
			for (int i = 0; i < currentInfo.currentTargets.Count; ++i)
            {
				if (currentInfo.currentTargets[i].boxingTarget == null)
                {
					currentInfo.currentTargets[i].boxingTarget = ObjectPool.Spawn<HUDBoxingTarget>(BoxingTarget, Vector3.one * -1000, Quaternion.identity).GetComponent<HUDBoxingTarget>();
					currentInfo.currentTargets[i].boxingTarget.transform.parent = GUIManager.Instance.Camera2D.transform;
					currentInfo.currentTargets[i].transform.localScale = Vector3.one;
                    currentInfo.currentTargets[i].boxingTarget.transform.localScale = Vector3.one;
					currentInfo.currentTargets[i].boxingTarget.SetTarget(currentInfo.currentTargets[i].time, BoxingTargetColor);
                }

                // Maps the target's world position to the 2D UI camera through viewport
                // coordinates, then zeroes local z so the marker sits on the UI plane.
                Vector3 viewportPos = Camera.main.WorldToViewportPoint(currentInfo.currentTargets[i].transform.position);
				currentInfo.currentTargets[i].boxingTarget.transform.position = GUIManager.Instance.Camera2D.ViewportToWorldPoint(viewportPos);
                viewportPos = currentInfo.currentTargets[i].boxingTarget.transform.localPosition;
                viewportPos.z = 0;
				currentInfo.currentTargets[i].boxingTarget.transform.localPosition = viewportPos;
            }
        }
    }

	/// <summary>
	/// Scales up to toScale and back to fromScale over about 0.22 seconds, then returns the marker
	/// to the pool.
	/// </summary>
	public IEnumerator TargetAnimation(HUDBoxingTarget boxingObject, float fromScale, float toScale)
	{
		TweenScale.Begin(boxingObject.gameObject, 0.1f, Vector3.one * toScale).method = UITweener.Method.BounceIn;
		yield return new WaitForSeconds(0.11f);
		TweenScale.Begin(boxingObject.gameObject, 0.1f, Vector3.one * fromScale).method = UITweener.Method.BounceOut;
		yield return new WaitForSeconds(0.11f);
		ObjectPool.Recycle<HUDBoxingTarget>(boxingObject);
	}
}
