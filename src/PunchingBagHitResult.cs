/*
 * Holds one punch's type and rating, and logs both when it is created.
 */
using UnityEngine;

public class PunchingBagHitResult {
	public AnimationConstants.PunchType punchType;
	public float punchRating;

	public PunchingBagHitResult(AnimationConstants.PunchType punch, float rating) {
        this.punchType = punch;
		punchRating = rating;
		Utils.DebugLog.Info("[ActivityPropPunchingBag] Punch {0} Rating {1}", punch, rating);
	}
}
