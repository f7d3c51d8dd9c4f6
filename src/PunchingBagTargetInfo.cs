/*
 * Counts down the timer for the current punch type's targets. SetTime starts it, and each Update
 * subtracts Time.deltaTime and sets expired once the time reaches zero.
 */
using UnityEngine;
using System.Collections.Generic;

public class PunchingBagTargetInfo {
	public bool expired;
	public float currentTime;
	public float totalTime;
	public AnimationConstants.PunchType punchType;
	public List<PunchingBagTarget> currentTargets = new List<PunchingBagTarget>();

	public PunchingBagTargetInfo(AnimationConstants.PunchType punch) {
		punchType = punch;
	}
	
	public void Update() {
		// Once the time is at zero or below, Update does nothing. SetTime does not clear expired,
		// so it stays set until a caller resets it.
		if (currentTime > 0f) {
			if (currentTargets.Count == 0) {
				Utils.DebugLog.Error("[ActivityPropPunchingBag] We should have targets right now, or time was not reset properly!");
			}
			currentTime -= Time.deltaTime;
			
			if (currentTime <= 0f)
			{	
				expired = true;
				
				Utils.DebugLog.Info("[ActivityPropPunchingBag] EXPIRED!!!");
			}
		}
	}
	
	public void SetTime(float time) {
		totalTime = time;
		currentTime = time;
	}
}
