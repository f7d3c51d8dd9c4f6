/*
 * Runs the dumbbell activity with an ActivityPropDumbbell. Begin subscribes to LeanTouch and reads
 * the pose layer index that SetProp and End use. RunState resets the per-round counters and starts
 * the prop, and each tap goes to Lift or Rush depending on whether the base animator layer is in
 * an Idle-tagged state. End unsubscribes, raises one DumbbelsRepMade with the session's total
 * reps, and clears the pose layer and arm speeds before base.End.
 */
using Lean;
using UI;
using UI.Controllers;
using UnityEngine;
using Utils;

/// <summary>
/// Dumbbell curls. Each tap while the player is back in the stance lifts the next arm, left and
/// right in turn, and counts a rep with the prop's Rep effect (scaled by the streak). A tap in
/// the middle of a lift is rushed: Mistake effect, until mistakesToFail rushed taps in a round fail
/// it (Fail effect; the animator restarts the round through a new countdown).
/// </summary>
public class GameStateDumbbells : GameStateActivity<ActivityPropDumbbell>
{
	/// <summary>
	/// totalReps and numberOfMistakes count the whole session; repsInRow and mistakeCount are reset
	/// by RunState for each round.
	/// </summary>
	private int totalReps;
	private int repsInRow;
	private int mistakeCount;
	private int numberOfMistakes;
	private int dumbbellPoseLayer;

	[DataBound]
	private int repsForStreak = 10;

	[DataBound]
	private int mistakesToFail = 3;

	[DataBound]
	private int minNumberOfReps = 10;

	[DataBound]
	private float coinsPerRep = 1f;

	private PropEffectsDataModel _repEffect;
	private PropEffectsDataModel _mistakeEffect;
	private PropEffectsDataModel _failEffect;

	/// <summary>
	/// These are looked up from the prop's data model on first use and then cached, so propObject
	/// must be set before the first tap.
	/// </summary>
	private PropEffectsDataModel repEffect
	{
		get { return _repEffect ?? (_repEffect = propObject.DataModel.GetEffect("Rep")); }
	}

	private PropEffectsDataModel mistakeEffect
	{
		get { return _mistakeEffect ?? (_mistakeEffect = propObject.DataModel.GetEffect("Mistake")); }
	}

	private PropEffectsDataModel failEffect
	{
		get { return _failEffect ?? (_failEffect = propObject.DataModel.GetEffect("Fail")); }
	}

	/// <summary>
	/// Share of taps that were clean reps; 0 below minNumberOfReps reps.
	/// </summary>
	protected override float efficiencyRating
	{
		// With minNumberOfReps 10, 12 reps and 4 mistakes give 12 / 16 = 0.75, while 9 reps give 0
		// whatever the mistakes.
		get { return totalReps >= minNumberOfReps ? (float)totalReps / (totalReps + numberOfMistakes) : 0f; }
	}

	public GameStateDumbbells(ActivityDataModel model) : base(model)
	{
		currentState = State.Invalid;
		ambianceFile = "FX/Ambience Box People";
	}

	public override void Begin()
	{
		base.Begin();

		LeanTouch.OnFingerDown += OnFingerDown;

		playerAnimator.SetInteger(AnimationConstants.Parameters.Activity, AnimationConstants.Activity.Dumbbells);
		dumbbellPoseLayer = playerAnimator.GetLayerIndex(AnimationConstants.Layers.DumbbellPose);

		GUIManager.Instance.ActiveHUDGameStates(false, EGameState.Bedroom);
		GUIManager.Instance.ActiveHUDConfigSocial(false, false, false);
		GUIManager.Instance.ActiveHUDSelfieTutorial(true);
		GUIManager.Instance.ActiveHUDThinkingBubbles(false);

		SoundManager.Instance.PlayMusic(SoundManager.Music.Box);
	}

	public override void Update()
	{
		base.Update();

		if (currentState == State.Stopping)
		{
			currentState = State.Ending;
		}
	}

	public override void SetProp(ActivityPropDumbbell prop)
	{
		base.SetProp(prop);

		prop.ShowDumbbells(true);
		playerAnimator.SetLayerWeight(dumbbellPoseLayer, 1f);
	}

	public override void RunState()
	{
		base.RunState();

		repsInRow = 0;
		mistakeCount = 0;
		propObject.Run();
	}

	public override void End()
	{
		LeanTouch.OnFingerDown -= OnFingerDown;

		GameEngine.Instance.EventManager.Raise(new GameEvents.DumbbelsRepMade { Quantity = totalReps });

		playerAnimator.SetLayerWeight(dumbbellPoseLayer, 0f);
		playerAnimator.SetFloat(AnimationConstants.Parameters.DumbbellSpeedLeft, 0f);
		playerAnimator.SetFloat(AnimationConstants.Parameters.DumbbellSpeedRight, 0f);

		base.End();
	}

	public void OnFingerDown(LeanFinger touch)
	{
		// This is reset on every touch, including those ignored below because they are over the
		// HUD or outside Playing.
		currentInputTime = inputTimeout;

		if (GUIManager.Instance.TouchHUD(Input.mousePosition) || touch.IsOverGui || currentState != State.Playing)
		{
			return;
		}

		if (playerAnimator.GetCurrentAnimatorStateInfo(AnimationConstants.Layers.BaseLayer).IsTag("Idle"))
		{
			Lift();
		}
		else
		{
			Rush();
		}
	}

	private void Lift()
	{
		// Parity is taken before the increment, so the first rep (totalReps 0) uses the left arm
		// and the second uses the right.
		bool leftArm = totalReps % 2 == 0;
		playerAnimator.SetFloat(AnimationConstants.Parameters.DumbbellSpeedLeft, leftArm ? 1f : 0f);
		playerAnimator.SetFloat(AnimationConstants.Parameters.DumbbellSpeedRight, leftArm ? 0f : 1f);
		playerAnimator.SetTrigger(AnimationConstants.Triggers.ActivityTrigger);

		totalReps++;
		repsInRow++;

		float multiplier = 1f;
		// Integer division steps the bonus: with repsForStreak 10, reps 1 to 9 in a row use 1 and
		// rep 25 uses streakMultiplier × 2. The VFX shows only at 10, 20, 30 and so on.
		if (repsInRow >= repsForStreak)
		{
			multiplier = streakMultiplier * (repsInRow / repsForStreak);
			if (repsInRow % repsForStreak == 0)
			{
				propObject.ShowVFX();
			}
		}
		repEffect.ApplyEffects(multiplier);

		DebugLog.Info("[GameStateDumbbells] Rep {0} ({1} in a row) multiplier {2}", totalReps, repsInRow, multiplier);
	}

	private void Rush()
	{
		repsInRow = 0;
		numberOfMistakes++;

		// Because of the pre-increment, with mistakesToFail 3 the first two rushed taps in a round
		// are mistakes and the third fails it.
		if (++mistakeCount < mistakesToFail)
		{
			mistakeEffect.ApplyEffects();
			playerAnimator.SetTrigger(AnimationConstants.Triggers.ActivityMistake);
			Player.Instance.PushFacialExpression(AnimationConstants.Facial.Frown);
		}
		else
		{
			failEffect.ApplyEffects();
			playerAnimator.SetTrigger(AnimationConstants.Triggers.ActivityFail);
			Player.Instance.PushFacialExpression(AnimationConstants.Facial.Angry);
			propObject.Stop();
			// Leaving Playing makes OnFingerDown ignore further taps.
			currentState = State.Failure;
		}
	}

	protected override int CalculateCoins()
	{
		// For example, 15 reps at 1 coin per rep give 15 coins; fewer than minNumberOfReps give
		// nothing.
		return totalReps >= minNumberOfReps ? Mathf.RoundToInt(totalReps * coinsPerRep) : 0;
	}
}
