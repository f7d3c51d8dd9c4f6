/*
 * Runs the treadmill activity. The player's run speed is kept as a fraction in the animator's
 * ActivitySpeed parameter: Update lets it decay each frame, and OnFingerDown raises it on each
 * tap. Each Playing frame checks that speed against a target band held by
 * TreadmillRangeController. Frames inside the band apply the Perfect effect and build perfect and
 * streak time, while a miss applies Mistake or, after enough mistakes, Fail and moves to Failure.
 * RunState must create the controller before Playing frames run, and Begin subscribes the touch
 * handler that End removes. Totals gathered during the run feed efficiencyRating, CalculateCoins
 * and the distance event raised in End.
 */
using UnityEngine;
using Lean;
using UI;

/// <summary>
/// Game state treadmill.
/// </summary>
public class GameStateTreadmill : GameStateActivity<ActivityPropTreadmill>
{
    /// <summary>
    /// Drives the band-change cycle in Update: Ready counts time up to the next change, and Waiting
    /// holds until the controller stops updating.
    /// </summary>
    public enum TreadmillState
    {
        Ready,
        Waiting
    }

    /// <summary>
    /// Starts at Ready, the enum's default, so the first band change comes timeToRangeChange
    /// seconds into Playing.
    /// </summary>
    private TreadmillState treadmillRangeState;

    /// <summary>
    /// Foot transforms looked up in Begin and used as particle spawn points in OnAnimationEvent.
    /// </summary>
    private Transform playerLeftFoot;
    private Transform playerRightFoot;

    /// <summary>
    /// Time of the last counted miss; it is read and written only through canStumble, so misses are
    /// spaced at least timeBetweenStumbles seconds apart.
    /// </summary>
    private System.DateTime lastStumble = System.DateTime.Now;

    /// <summary>
    /// Units per second on the 0..maxSpeed scale, used only while Stopping.
    /// </summary>
    private float stopDeceleration = 50.0f;
    /// <summary>
    /// Perfect time since the last mistake or fall; it sets the streak multiplier.
    /// </summary>
    private float continuousPerfectTime;
    private float totalPerfectRunTime;
    private float totalRunTime;
    /// <summary>
    /// Mistakes since the last fall, compared with stumblesToFall; currentNumberOfFails instead
    /// counts every miss in the run and is checked only in End.
    /// </summary>
    private int numberOfStumbles;
    private float timeSinceRangeChange;
    private int currentNumberOfFails;
    private float initialStaminaValue;

    [DataBound]
    float speedPerSecond = 4.0f;
    [DataBound]
    float speedPerSwipe = 1.0f;
    [DataBound]
    float timeForStreak = 100f;
    [DataBound]
    float timeBetweenStumbles = 5f;
    [DataBound]
    float timeToRangeChange = 5.0f;
    [DataBound]
    float maxSpeed = 100.0f;
    [DataBound]
    int stumblesToFall = 3;

    /// <summary>
    /// Not data bound, so it stays at 0.5 coins per second of run time.
    /// </summary>
    float coinsPerSecond = 0.5f;
    [DataBound]
    float minRunTime = 20f;

    /// <summary>
    /// Holds the moving target band; RunState creates it and ForceTutorialState clears it, so
    /// Update draws the HUD band only while it exists.
    /// </summary>
    TreadmillRangeController controller;

    [DataBound]
    float minimumSize = 15.0f;

    /// <summary>
    /// Cache fields behind perfectEffect, mistakeEffect and failEffect.
    /// </summary>
    PropEffectsDataModel _perfectEffect;
    PropEffectsDataModel _mistakeEffect;
    PropEffectsDataModel _failEffect;


    /// <summary>
    /// Share of run time spent inside the band, or 0 for runs shorter than minRunTime; with
    /// minRunTime 20, 30 perfect seconds out of 40 give 0.75, while any 15-second run gives 0.
    /// </summary>
    protected override float efficiencyRating
    {
        get { return totalRunTime >= minRunTime ? totalPerfectRunTime / totalRunTime : 0.0f; }
    }

    protected override int tutorialIndex
    {
        get { return TutorialManager.TutorialGymTreadmill; }
    }

    /// <summary>
    /// The getter is true once timeBetweenStumbles seconds have passed since lastStumble. Setting
    /// true backdates lastStumble by that span, so the next miss counts at once; setting false
    /// stamps now, so with 5 s the next miss counts no sooner than 5 s later.
    /// </summary>
    private bool canStumble
    {
        get
        {
            return (System.DateTime.Now.Subtract(lastStumble).TotalSeconds >= timeBetweenStumbles);
        }
        set
        {
            if (value)
                lastStumble = System.DateTime.Now.Subtract(System.TimeSpan.FromSeconds(timeBetweenStumbles));
            else
                lastStumble = System.DateTime.Now;
        }
    }

    /// <summary>
    /// With stumblesToFall 3, misses one to three are mistakes that raise numberOfStumbles to 3,
    /// and the fourth miss is a fall, because the check runs before the increment.
    /// </summary>
    private bool shouldFall
    {
        get
        {
            return (numberOfStumbles >= stumblesToFall);
        }
    }

    /// <summary>
    /// Looks up the prop's "Perfect" effect on first use and caches it; a null result is looked up
    /// again on the next access. Its LowRange and HighRange also bound the band's moves and
    /// shrinks.
    /// </summary>
    private PropEffectsDataModel perfectEffect
    {
        get
        {
            if (_perfectEffect == null)
                _perfectEffect = propObject.DataModel.GetEffect("Perfect");
            return _perfectEffect;
        }
    }
    private PropEffectsDataModel mistakeEffect
    {
        get
        {
            if (_mistakeEffect == null)
                _mistakeEffect = propObject.DataModel.GetEffect("Mistake");
            return _mistakeEffect;
        }
    }
    private PropEffectsDataModel failEffect
    {
        get
        {
            if (_failEffect == null)
                _failEffect = propObject.DataModel.GetEffect("Fail");
            return _failEffect;
        }
    }

    #region GameState
    /// <summary>
    /// Starts in Invalid, a state the HUD update in Update skips.
    /// </summary>
    public GameStateTreadmill(ActivityDataModel model) : base(model)
    {
        currentState = State.Invalid;
        ambianceFile = "FX/Ambience Box People";
    }

    public override void Begin()
    {
        base.Begin();

        // A failed bone lookup only logs a warning and leaves that foot transform unset.
        HumanBodyBones bone = HumanBodyBones.RightFoot;
        if (!Player.Instance.TryGetBone(bone, out playerRightFoot))
            Utils.DebugLog.Warning("[{0}] Couldn't get {1}", typeof(GameStateBoxing), bone);

        bone = HumanBodyBones.LeftFoot;
        if (!Player.Instance.TryGetBone(bone, out playerLeftFoot))
            Utils.DebugLog.Warning("[{0}] Couldn't get {1}", typeof(GameStateBoxing), bone);

        // Paired with the unsubscribe in End, so the handler stays on the static event until End
        // runs.
        LeanTouch.OnFingerDown += OnFingerDown;

        playerAnimator.SetInteger(AnimationConstants.Parameters.Activity, AnimationConstants.Activity.Treadmill);

        GUIManager.Instance.ActiveHUDGameStates(false, UI.Controllers.EGameState.Bedroom);
        GUIManager.Instance.ActiveHUDConfigSocial();
        GUIManager.Instance.ActiveHUDSelfieTutorial(true);
        GUIManager.Instance.ActiveHUDThinkingBubbles(false);

        initialStaminaValue = stamina.Value;

        SoundManager.Instance.PlayMusic(SoundManager.Music.Box);
    }

    public override void Update()
    {
        base.Update();

        // The animator parameter holds speed as a fraction; multiplying by 100 gives the
        // 0..maxSpeed scale used here, and the end of Update divides back before storing.
        float currentSpeed = playerAnimator.GetFloat(AnimationConstants.Parameters.ActivitySpeed) * 100.0f;
        if (currentState == State.Stopping)
        {
            // While stopping, speed falls at stopDeceleration per second, so from 50 it reaches 0 in
            // about one second and the state moves to Ending.
            currentSpeed = Mathf.Clamp(currentSpeed - (stopDeceleration * Time.deltaTime), 0, maxSpeed);
            if (currentSpeed <= 0)
            {
                currentSpeed = 0;
                currentState = State.Ending;
            }
        }
        else if (currentState != State.Ending)
        {
            // Only Playing checks the band, runs the band-change cycle and applies effects;
            // Mistake and Failure just let speed decay and keep counting run time.
            if (currentState == State.Playing)
            {
                // Speed decays by speedPerSecond each second, so with 4 a speed of 50 drops to 46
                // after one second without taps.
                currentSpeed = Mathf.Clamp(currentSpeed - (speedPerSecond * Time.deltaTime), 0, maxSpeed);
                float multiplier = 1.0f;
                // With timeForStreak 100 and 250 perfect seconds, streak is 2 and the multiplier
                // is twice streakMultiplier; below 100 seconds it stays 1.
                if (continuousPerfectTime >= timeForStreak)
                {
                    int streak = Mathf.FloorToInt(continuousPerfectTime / timeForStreak);
                    multiplier = streakMultiplier * streak;

                    Utils.DebugLog.Info("[GameStateTreadmill] streak {0} multiplier {1}", streak, multiplier);
                }
                if (controller.IsWithinRange(currentSpeed))
                {
                    // Applied on every frame spent in the band, scaled by the streak multiplier.
                    perfectEffect.ApplyEffects(multiplier);

                    // Being back in range lets the very next miss count at once.
                    canStumble = true;
                    totalPerfectRunTime += Time.deltaTime;
                    continuousPerfectTime += Time.deltaTime;
                }
                else if (canStumble)
                {
                    // A miss; out of range, the next one waits timeBetweenStumbles unless the speed
                    // was back in range in between.
                    canStumble = false;
                    currentNumberOfFails++;
                    if (shouldFall)
                    {
                        // A fall stops the prop and zeroes speed, streak and mistake count, so
                        // after recovery the player again gets stumblesToFall mistakes before the
                        // next fall.
                        failEffect.ApplyEffects(multiplier);

                        currentState = State.Failure;
                        MonoBehaviourSingleton<Player>.Instance.PushFacialExpression(AnimationConstants.Facial.Angry, 1f);
                        playerAnimator.SetTrigger(AnimationConstants.Triggers.ActivityFail);
                        propObject.Stop();

                        continuousPerfectTime = 0;
                        numberOfStumbles = 0;
                        currentSpeed = 0;
                    }
                    else
                    {
                        // A mistake breaks the streak and counts toward the next fall.
                        mistakeEffect.ApplyEffects(multiplier);

                        continuousPerfectTime = 0;
                        currentState = State.Mistake;
                        playerAnimator.SetTrigger(AnimationConstants.Triggers.ActivityMistake);

                        numberOfStumbles += 1;
                    }
                }
                // The band changes only while Playing, and Failure resets timeSinceRangeChange, so
                // after a fall the cycle waits a full timeToRangeChange again.
                switch (treadmillRangeState)
                {
                    case TreadmillState.Ready:
                        timeSinceRangeChange += Time.deltaTime;
                        if (timeSinceRangeChange >= timeToRangeChange)
                        {
                            timeSinceRangeChange = 0.0f;
                            // Half the time the band shrinks toward minimumSize; otherwise it
                            // moves, falling back to a shrink when Move returns false.
                            if (Random.value < 0.5f)
                                controller.Shrink(perfectEffect.LowRange, perfectEffect.HighRange, minimumSize);
                            else if (!controller.Move(perfectEffect.LowRange, perfectEffect.HighRange))
                                controller.Shrink(perfectEffect.LowRange, perfectEffect.HighRange, minimumSize);

                            // Waiting keeps a new change from starting while the controller is
                            // still updating the previous one.
                            treadmillRangeState = TreadmillState.Waiting;
                        }
                        break;
                    case TreadmillState.Waiting:
                        if (!controller.Updating())
                            treadmillRangeState = TreadmillState.Ready;
                        break;
                }
                // Run time counts in Playing, Mistake and Failure but not in Ready; it feeds
                // efficiency, coins and distance.
                totalRunTime += Time.deltaTime;
            }
            else if (currentState == State.Mistake)
            {
                currentSpeed = Mathf.Clamp(currentSpeed - (speedPerSecond * Time.deltaTime), 0, maxSpeed);
                totalRunTime += Time.deltaTime;
            }
            else if (currentState == State.Failure)
            {
                currentSpeed = Mathf.Clamp(currentSpeed - (speedPerSecond * Time.deltaTime), 0, maxSpeed);
                totalRunTime += Time.deltaTime;
                timeSinceRangeChange = 0.0f;
            }
            else if (currentState == State.Ready)
            {
                // During run-up with maxSpeed 100, idealSpeed is 50 and runUpTime about 16.7, so
                // speed climbs from 0 to 50 in about 3 seconds and then holds there.
                float idealSpeed = maxSpeed / 2.0f;
                float runUpTime = idealSpeed / 3.0f;
                currentSpeed = Mathf.Min(currentSpeed + (runUpTime * Time.deltaTime), idealSpeed);
                propObject.Run();
                propObject.SetIdealBandSpeed(idealSpeed / 100.0f);
            }
            // HUD values are mapped from 0..maxSpeed to 0..100, so with maxSpeed 100 they pass
            // through unchanged; the band width and position refresh only while Playing.
            if (propObject != null && controller != null && currentState != State.Stopping && currentState != State.Ending && currentState != State.Invalid)
            {
                float indicatorPosition = Utils.MathUtils.Map(currentSpeed, 0.0f, maxSpeed, 0.0f, 100f);
                float totalRange = Utils.MathUtils.Map(controller.totalRange, 0.0f, maxSpeed, 0.0f, 100f);
                float lowerRange = Utils.MathUtils.Map(controller.currentLowerRange, 0.0f, maxSpeed, 0.0f, 100f);

                GUIManager.Instance.HUDTreadmillViewController.SetIndicator(indicatorPosition);
                if (currentState == State.Playing)
                {
                    GUIManager.Instance.HUDTreadmillViewController.SetRangeWidth(totalRange);
                    GUIManager.Instance.HUDTreadmillViewController.SetRangePosition(lowerRange);
                }
            }
        }

        // In Ending the speed read at the top is written back unchanged.
        playerAnimator.SetFloat(AnimationConstants.Parameters.ActivitySpeed, currentSpeed / 100.0f);
    }

    /// <summary>
    /// Creates a fresh controller over the full 0..maxSpeed range and shows a full-width HUD band,
    /// so Playing frames have a band to check.
    /// </summary>
    public override void RunState()
    {
        base.RunState();

        continuousPerfectTime = 0.0f;

        controller = new TreadmillRangeController(0.0f, maxSpeed);
        propObject.SetIdealBandSpeed(controller.middleRange / 100.0f);

        GUIManager.Instance.HUDTreadmillViewController.ActiveStopButton();
        GUIManager.Instance.HUDTreadmillViewController.SetRangeWidth(100.0f);
        GUIManager.Instance.HUDTreadmillViewController.SetRangePosition(0.0f);
    }

    /// <summary>
    /// Shows the full-width band, stop button and tutorial overlay without creating a controller.
    /// </summary>
    public override void TutorialState()
    {
        base.TutorialState();
        GUIManager.Instance.HUDTreadmillViewController.ActiveStopButton();
        GUIManager.Instance.HUDTreadmillViewController.SetRangeWidth(100.0f);
        GUIManager.Instance.HUDTreadmillViewController.SetRangePosition(0.0f);
        GUIManager.Instance.HUDTreadmillViewController.SetTutorial(true);
    }

    /// <summary>
    /// Zeroes the speed and drops the controller, so Update stops drawing the indicator until
    /// RunState creates a new one.
    /// </summary>
    public override void ForceTutorialState()
    {
        base.ForceTutorialState();

        playerAnimator.SetFloat(AnimationConstants.Parameters.ActivitySpeed, 0);

        if (controller != null)
            controller = null;
    }

    /// <summary>
    /// Clears the tutorial overlay and hides the stop button while the run-up in Update brings
    /// speed to the ideal value.
    /// </summary>
    public override void ReadyState()
    {
        base.ReadyState();
        GUIManager.Instance.HUDTreadmillViewController.SetTutorial(false);
        GUIManager.Instance.HUDTreadmillViewController.HideStopButton();
        GUIManager.Instance.HUDTreadmillViewController.SetRangeWidth(100.0f);
        GUIManager.Instance.HUDTreadmillViewController.SetRangePosition(0.0f);
    }

    /// <summary>
    /// Distance is speedPerSecond times totalRunTime, so 30 s of run time at 4 gives 120 regardless
    /// of the speed the player held. The touch handler is removed before base.End.
    /// </summary>
    public override void End()
    {
        LeanTouch.OnFingerDown -= OnFingerDown;
        float walkingDistance = speedPerSecond * totalRunTime;
        GameEngine.Instance.EventManager.Raise(new GameEvents.DistanceWalked { Quantity = walkingDistance });
        // Raised only when the run had no miss and stamina ended at exactly zero.
        if (currentNumberOfFails == 0 && stamina.Value == 0)
        {
            GameEngine.Instance.EventManager.Raise(new GameEvents.RunDepleteStaminaWithoutFailing { stamina = initialStaminaValue });
        }
        base.End();
    }

    #endregion

    #region Touch Events
    /// <summary>
    /// Any touch, even one on the HUD, resets the input timeout before the HUD check; only touches
    /// off the HUD in Playing or Mistake add speed.
    /// </summary>
    public void OnFingerDown(LeanFinger touch)
    {
        currentInputTime = inputTimeout;

        if (GUIManager.Instance.TouchHUD(UnityEngine.Input.mousePosition) || touch.IsOverGui)
            return;

        if (currentState == State.Playing || currentState == State.Mistake)
        {
            float currentSpeed = playerAnimator.GetFloat(AnimationConstants.Parameters.ActivitySpeed) * 100.0f;
            // Each tap adds speedPerSwipe on the 0..maxSpeed scale, which with the default of 1 is
            // 0.01 of the animator parameter, capped at maxSpeed.
            currentSpeed = Mathf.Clamp(currentSpeed + speedPerSwipe, 0, maxSpeed);
            playerAnimator.SetFloat(AnimationConstants.Parameters.ActivitySpeed, currentSpeed / 100.0f);
        }
    }
    #endregion

    #region Animation Events
    /// <summary>
    /// Run-cycle animation events spawn a run particle at the matching foot, rotated -90 degrees
    /// about X.
    /// </summary>
    public override void OnAnimationEvent(GameObject sender, string eventName)
    {
        if (eventName == "Particle_RunLeftStep")
        {
            MonoBehaviourSingleton<ParticlesManager>.Instance.SpawnParticle(ParticlesManager.EParticleType.PLAYER_RUN, playerLeftFoot.position, Quaternion.Euler(-90f, 0f, 0f));
        }
        else if (eventName == "Particle_RunRightStep")
        {
            MonoBehaviourSingleton<ParticlesManager>.Instance.SpawnParticle(ParticlesManager.EParticleType.PLAYER_RUN, playerRightFoot.position, Quaternion.Euler(-90f, 0f, 0f));
        }
    }

    #endregion

    #region Utils
    /// <summary>
    /// With coinsPerSecond 0.5, 44 s of run time earns 22 coins; runs shorter than minRunTime earn
    /// none.
    /// </summary>
    protected override int CalculateCoins()
    {
        return (minRunTime <= totalRunTime) ? Mathf.RoundToInt(coinsPerSecond * totalRunTime) : 0;
    }
    #endregion
}
