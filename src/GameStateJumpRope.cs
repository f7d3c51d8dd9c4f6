/*
 * Runs the jump-rope activity: a touch triggers a jump animation, and a jump counts only if the
 * jump effect accepts the rope's current signed angle. A feet collision with the rope is either a
 * mistake or a fail that stops the prop and ends the round. Per-round counters are reset in
 * RunState. The cumulative jump and fail counts feed the coin payout, the efficiency rating and
 * the RopeSkipped event raised in End. Begin subscribes OnFingerDown to LeanTouch and End
 * unsubscribes it, so the two must stay paired.
 */
using Lean;
using System;
using UI;
using UI.Controllers;
using UnityEngine;
using Utils;

public class GameStateJumpRope : GameStateActivity<ActivityPropJumpRope>
{

	/// <summary>
	/// Mistakes in the current round; reset only in RunState, so it is compared against
	/// mistakesToFail once per round.
	/// </summary>
	private int mistakeCount;
    /// <summary>
    /// Counts both mistakes and fails over the whole activity; it feeds efficiencyRating.
    /// </summary>
    private int numberOfFails;
    /// <summary>
    /// Counted jumps over the whole activity, never reset; it drives coins and the RopeSkipped
    /// quantity.
    /// </summary>
    private int numberOfJumps;
    /// <summary>
    /// Counted jumps in the current round; reset in RunState and on a fail, and used for the streak
    /// and the HUD counter.
    /// </summary>
    private int jumpsForRound;

	[DataBound]
	private int jumpsForStreak = 100;

	[DataBound]
	private AnimationConstants.JumpTypes unlockedJumps;

	[DataBound]
	private int mistakesToFail;

    [DataBound]
    private int minNumberOfTurns = 10;

    [DataBound]
    private float coinsPerJump = 1f;

    private PropEffectsDataModel _failEffect;
    private PropEffectsDataModel _mistakeEffect;
	private PropEffectsDataModel _jumpEffect;

	/// <summary>
	/// Slope and intercept of the line mapping rope speed to animator speed, set by
	/// CalculateAnimModifierEquation in Begin.
	/// </summary>
	private float equationSlope;
	private float equationYIntercept;


    public GameStateJumpRope(ActivityDataModel model) : base(model)
    {
        currentState = State.Invalid;
        ambianceFile = "FX/Ambience Box People";
    }

    /// <summary>
    /// Each effect is looked up by name from the prop's data model on first use and cached, so
    /// propObject must already be set when it is first read.
    /// </summary>
    private PropEffectsDataModel failEffect
    {
        get
        {
            if (_failEffect == null)
            {
                _failEffect = propObject.DataModel.GetEffect("Fail");
            }
            return _failEffect;
        }
    }

    private PropEffectsDataModel mistakeEffect
    {
        get
        {
            if (_mistakeEffect == null)
            {
                _mistakeEffect = propObject.DataModel.GetEffect("Mistake");
            }
            return _mistakeEffect;
        }
    }

    private PropEffectsDataModel jumpEffect
    {
        get
        {
            if (_jumpEffect == null)
            {
                _jumpEffect = propObject.DataModel.GetEffect("Jump");
            }
            return _jumpEffect;
        }
    }

    protected override int tutorialIndex
    {
        get
        {
            return TutorialManager.TutorialGymJumpRope;
        }
    }

    protected override float efficiencyRating
    {
        get
        {
            // Needs more than minNumberOfTurns turns (none without a prop) or the rating is 0.
            // Example: 20 turns with 5 fails gives (20 - 5) / 20 = 0.75.
            float divisor = propObject != null ? propObject.Turns : 0f;

            if (divisor <= minNumberOfTurns)
                return 0f;

            return ((float)propObject.Turns - numberOfFails) / divisor;
        }
    }

    public override void Begin()
    {
        base.Begin();

        // Must stay paired with the unsubscribe in End, or touches would keep reaching this state
        // after it ends.
        LeanTouch.OnFingerDown += this.OnFingerDown;

        playerAnimator.SetInteger(AnimationConstants.Parameters.Activity, AnimationConstants.Activity.JumpRope);

        GUIManager.Instance.ActiveHUDGameStates(false, EGameState.Bedroom);
        GUIManager.Instance.ActiveHUDConfigSocial(false, false, false);
        GUIManager.Instance.ActiveHUDSelfieTutorial(true);

        GUIManager.Instance.ActiveHUDThinkingBubbles(false);

        SoundManager.Instance.PlayMusic(SoundManager.Music.Box);

        // Computed here so the mapping exists before any touch can reach OnFingerDown.
        CalculateAnimModifierEquation();
    }

    public override void Update()
    {

        // Update the state machine
        base.Update();

        // The Activity has ended, the propObject moved to the Stopping State!
        // End this state!
        if (currentState == State.Stopping)
        {
            // Once the prop has moved to Stopping, this state is moved straight on to Ending.
            currentState = State.Ending;
        }
    }


    public override void RunState()
    {
        base.RunState();

        // Starts a fresh round: the mistake allowance and the round's jump counter restart, while
        // the cumulative totals carry over.
        mistakeCount = 0;

        jumpsForRound = 0;
        GUIManager.Instance.HUDJumpRopeViewController.SetJumpsNumber(jumpsForRound);
        propObject.Run();

        GUIManager.Instance.HUDJumpRopeViewController.ActiveStopButton();
    }

    public override void TutorialState()
    {
        base.TutorialState();

        GUIManager.Instance.HUDJumpRopeViewController.ActiveStopButton();
    }

    public override void ForceTutorialState()
    {
        // Zeroes the ActivitySpeed parameter, which OnFingerDown uses to carry the jump type,
        // before the base tutorial logic runs.
        playerAnimator.SetFloat(AnimationConstants.Parameters.ActivitySpeed, 0);
        base.ForceTutorialState();
    }

    public override void ReadyState()
    {
        base.ReadyState();

        GUIManager.Instance.HUDJumpRopeViewController.HideStopButton();
    }

    public override void End()
    {
        LeanTouch.OnFingerDown -= OnFingerDown;

        GameEngine.Instance.EventManager.Raise(new GameEvents.RopeSkipped { Quantity = numberOfJumps });

        // OnFingerDown and the fail path change animator speed, so it is restored for whatever
        // plays next.
        playerAnimator.speed = 1;

        base.End();
    }

    public void OnFingerDown(LeanFinger touch)
    {
        // The input countdown is refreshed on every touch, including touches over the HUD that are
        // otherwise ignored.
        currentInputTime = inputTimeout;

        if (GUIManager.Instance.TouchHUD(Input.mousePosition) || touch.IsOverGui)
        {
            return;
        }

        if (currentState == State.Playing || currentState == State.Mistake)
        {
            // Random.Range with int bounds excludes the upper bound, so the +1 makes unlockedJumps
            // itself reachable; a value of 2 picks 0, 1 or 2.
            var jumpTypeIndex = UnityEngine.Random.Range(0, (int)unlockedJumps + 1);
            playerAnimator.SetFloat(AnimationConstants.Parameters.ActivitySpeed, jumpTypeIndex);
            playerAnimator.SetTrigger(AnimationConstants.Triggers.ActivityTrigger);

            // Example: with a slope of 0.25 and an intercept of 0.5, a rope speed of 4 gives an
            // animator speed of 1.5.
            var targetSpeed = propObject.CurrentRopeSpeed * equationSlope + equationYIntercept;

            playerAnimator.speed = targetSpeed;

            //Este efeito só é chamado se efetivamente o jump acontece -- 
            if (jumpEffect.CheckEffectsApply(propObject.SignedAngle))
            {
                jumpsForRound++;
                numberOfJumps++;

                var multiplier = 1f;

                // The multiplier stays 1 below jumpsForStreak. With the default of 100, at 250
                // jumps integer division gives a streak of 2, so the multiplier is
                // streakMultiplier times 2.
                if (jumpsForRound >= jumpsForStreak)
                {
                    var streak = jumpsForRound / jumpsForStreak;
                    multiplier = streakMultiplier * streak;
                    Utils.DebugLog.Info("[GameStateJumpRope] streak {0} multiplier {1}", streak, multiplier);
                }
                jumpEffect.ApplyEffects(multiplier);

                GUIManager.Instance.HUDJumpRopeViewController.SetJumpsNumber(jumpsForRound);
            }



            DebugLog.Info("[GameStateJumpRope] Jumped at angle {0}", propObject.Angle);
        }
    }

    public void OnPlayerFeetTrigger(Collider collider)
    {
        // Only Playing counts; during Mistake the feet trigger is ignored, so a single mistake
        // animation cannot stack more hits.
        if (currentState == State.Playing)
        {
            bool applyFailEffect = true;

            // A hit before any counted jump in the round is always a fail. With mistakesToFail at
            // 2, the first two hits after a jump are mistakes and the third is a fail.
            if (jumpsForRound > 0 && mistakeCount < mistakesToFail)
            {
                mistakeEffect.ApplyEffects();
                playerAnimator.SetTrigger(AnimationConstants.Triggers.ActivityMistake);
                Player.Instance.PushFacialExpression(AnimationConstants.Facial.Frown);
                applyFailEffect = false;
                ++mistakeCount;
                ++numberOfFails;
            }

            if (applyFailEffect)
            {
                failEffect.ApplyEffects();
                playerAnimator.SetTrigger(AnimationConstants.Triggers.ActivityFail);
                playerAnimator.SetFloat(AnimationConstants.Parameters.ActivitySpeed, 0);
                propObject.Stop();
                Player.Instance.PushFacialExpression(AnimationConstants.Facial.Angry);
                ++numberOfFails;

                // Resetting the round counter also resets the streak multiplier, while
                // mistakeCount waits for the next RunState.
                jumpsForRound = 0;

                playerAnimator.speed = 1;

                currentState = State.Failure;
            }
        }
    }

    public override void OnAnimationEvent(GameObject sender, string eventName)
    {
        var particleToPlay = ParticlesManager.EParticleType.PLAYER_JUMP_JUMPROPE;


        // Both events spawn the same particle at the player's position, rotated -90 degrees about
        // X.
        if (eventName.Equals("JumpRope_TouchGround"))
        {
			ParticlesManager.Instance.SpawnParticle(particleToPlay, Player.Instance.PlayerPosition(), Quaternion.Euler(-90.0f, 0.0f, 0.0f));
        }
        //Evento de particula para quando o jogador cai pelo efeito do fail.
        else if (eventName.Equals("Particle_JumpRopeFall"))
        {
			ParticlesManager.Instance.SpawnParticle(particleToPlay, Player.Instance.PlayerPosition(), Quaternion.Euler(-90.0f, 0.0f, 0.0f));
        }
    }

    protected override int CalculateCoins()
    {
        // The threshold is checked against jumps, not turns. For example, 25 jumps at 1.5 coins
        // each gives 37.5, which rounds to 38, while 9 jumps gives 0.
        return numberOfJumps >= minNumberOfTurns ? Mathf.RoundToInt(numberOfJumps * coinsPerJump) : 0;
    }

    /// <summary>
    /// Maps the widest rope speed range across all props onto animator speeds 1 to 2. For example,
    /// a minimum of 2 and a maximum of 6 give a slope of 0.25 and an intercept of 1 - 2 * 0.25 =
    /// 0.5.
    /// </summary>
    private void CalculateAnimModifierEquation()
    {
        // Y = mX + b
        // animationModifier = slope * targetSpeed + YIntercept;
        PropDataModel propData = activityModel.GetPropData(activityModel.Props[0]);
        float minSpeedPerSecond = float.Parse(propData.DataDictionary["minSpeedPerSecond"]);
        float maxSpeedPerSecond = float.Parse(propData.DataDictionary["maxSpeedPerSecond"]);

        const float minTargetModifier = 1f;
        const float maxTargetModifier = 2f;

        // Starts at 1 because the first prop already seeded the minimum and maximum.
        for (int i = 1; i < activityModel.Props.Count; i++)
        {
            propData = activityModel.GetPropData(activityModel.Props[i]);
            minSpeedPerSecond = Mathf.Min(minSpeedPerSecond, float.Parse(propData.DataDictionary["minSpeedPerSecond"]));
            maxSpeedPerSecond = Mathf.Max(maxSpeedPerSecond, float.Parse(propData.DataDictionary["maxSpeedPerSecond"]));
        }

        equationSlope = (maxTargetModifier - minTargetModifier) / (maxSpeedPerSecond - minSpeedPerSecond);
        equationYIntercept = minTargetModifier - minSpeedPerSecond * equationSlope;
    }
}
