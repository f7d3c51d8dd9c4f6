/*
 * Runs the yoga balance activity. A lean value from 0 to 10, with 5 as center, is kept in the
 * animator's ActivitySpeed parameter and drifts on each Playing frame toward the side set by
 * playerLean. Taps on the left half of the screen raise it and taps on the right lower it; each
 * tap refills the fall timer and turns the drift toward whichever side of center the lean then
 * sits. Holding within 0.2 of center adds stamina and, once balanceTimeout runs out, switches to a
 * different pose and recenters, while resting at an edge for fallTimeout counts a fall. Full
 * stamina calls StopActivity, and End reports the falls and the stamina change.
 */
using UnityEngine;
using Lean;
using UI;
using BeldaVel;
using SRF;

/// <summary>
/// Game state yoga.
/// </summary>
public class GameStateYoga : GameStateActivity<ActivityPropYogaMat>
{
    /// <summary>
    /// The values double as lean positions, so casting Right gives 10 and casting Balanced gives
    /// the center value 5 written in ReadyState and after a pose change.
    /// </summary>
    private enum PoseLean
    {
        Left = 0,
        Balanced = 5,
        Right = 10
    };

    private enum TapSide
    {
        Left = 0,
        Right
    };

    /// <summary>
    /// Drift direction used by Update; Balanced means no drift.
    /// </summary>
    private PoseLean playerLean = PoseLean.Balanced;

    /// <summary>
    /// Counts down while the lean is centered; once it reaches 0, the next centered frame changes
    /// pose.
    /// </summary>
    private float currentBalanceTime;
    /// <summary>
    /// Counts down while the lean rests at 0 or 10; taps, falls and pose changes refill it.
    /// </summary>
    private float currentFallTime;
    /// <summary>
    /// Copy of the lean read in Update, kept as a field because calculatedLeanPerSecond reads it.
    /// </summary>
    private float currentLean;

    private int timesFallen;

    /// <summary>
    /// Stamina at Begin; End reports the absolute change from it.
    /// </summary>
    private float initialStamina;

    private Player player = Player.Instance;

    #region Variables exposed in the inspector
    [DataBound]
    private float balanceTimeout = 1f;
    [DataBound]
    private float fallTimeout = 1.5f;
    [DataBound]
    private float maxAmountPerTap = 0.2f;
    [DataBound]
    private float amountPerSecond = 2f;
    [DataBound]
    private float minAmountPerSecond = 0.5f;
    [DataBound]
    private float staminaPerSecond = 1f;
    [DataBound]
    private int minPose = 1;
    [DataBound]
    private int maxPose = 3;
    #endregion

    /// <summary>
    /// Drift speeds up away from center: with amountPerSecond 2 and minAmountPerSecond 0.5, lean 1
    /// or 9 drifts at 1.6 per second, and lean 4 or 6 at 0.5 because 0.4 is raised to the floor. At
    /// exactly 5 the full 2 is returned.
    /// </summary>
    float calculatedLeanPerSecond
    {
        get
        {
            if (currentLean < 5f)
            {
                return Mathf.Max(minAmountPerSecond, ((1f-(currentLean / 5f)) * amountPerSecond));
            }
            else if (currentLean > 5f)
            {
                return Mathf.Max(minAmountPerSecond, ((1f - ((10f - currentLean) / 5f)) * amountPerSecond));
            }
            else
                return amountPerSecond;
        }
    }

    /// <summary>
    /// Every tap moves the lean by maxAmountPerTap, 0.2 by default.
    /// </summary>
    float currentTapAmount
    {
        get
        {
            return maxAmountPerTap;
        }
    }

    protected override int tutorialIndex
    {
        get { return TutorialManager.TutorialYoga; }
    }

    #region GameState
    public GameStateYoga(ActivityDataModel model) : base(model)
    {
        currentState = State.Invalid;

        playerLean = PoseLean.Balanced;
        currentBalanceTime = balanceTimeout;
    }

    public override void Begin()
    {
        base.Begin();

        LeanTouch.OnFingerDown += OnFingerDown;

        // Unity's integer Random.Range excludes its upper bound, so with minPose 1 and maxPose 3
        // the pose is 1 or 2.
        int pose = Random.Range(minPose, maxPose);

        playerAnimator.SetInteger(AnimationConstants.Parameters.Activity, AnimationConstants.Activity.Yoga);
        playerAnimator.SetInteger(AnimationConstants.Parameters.ActivityPose, pose);
        // The lean starts at the center value 5.
        playerAnimator.SetFloat(AnimationConstants.Parameters.ActivitySpeed, 5f);

        GUIManager.Instance.ActiveHUDGameStates(false, UI.Controllers.EGameState.Bedroom);
        GUIManager.Instance.ActiveHUDConfigSocial();
        GUIManager.Instance.ActiveHUDSelfieTutorial(true);
        GUIManager.Instance.ActiveHUDThinkingBubbles(false);

        SoundManager.Instance.PlayMusic(SoundManager.Music.Main);		
        initialStamina = stamina.Value;
    }

    public override void Update()
    {
        base.Update();

        // Stopping goes straight to Ending and switches to a new bedroom game state in the same
        // frame.
        if (currentState == State.Stopping)
        {
            currentState = State.Ending;

            GameStateManager.GameState mainState = System.Activator.CreateInstance(typeof(GameStateBedroom)) as GameStateManager.GameState;
            GameStateManager.Instance.ChangeGameState(mainState);
        }
        else
        {
            // Checked on every frame that is not Stopping, and the Playing block below still runs
            // in the same frame.
            if (StatsManager.Instance.IsFullResource(StatDataModel.EnumStatsType.STAMINA))
            {
                AdsManager.Instance.ShowInterstitial("YogaFinished");
                StopActivity();
            }
            if (currentState == State.Playing)
            {
                // The lean is read from the animator, so changes made by taps in OnFingerDown
                // carry into the drift.
                currentLean = playerAnimator.GetFloat(AnimationConstants.Parameters.ActivitySpeed);

                if (playerLean == PoseLean.Left)
                {
                    currentLean -= calculatedLeanPerSecond * Time.deltaTime;
                }
                else if (playerLean == PoseLean.Right)
                {
                    currentLean += calculatedLeanPerSecond * Time.deltaTime;
                }

                currentLean = Mathf.Clamp(currentLean, 0f, 10f);

                playerAnimator.SetFloat(AnimationConstants.Parameters.ActivitySpeed, currentLean);

                // The player must sit at an edge for fallTimeout seconds before a fall is counted;
                // a tap or a fall restores the timer.
                if (currentLean <= 0f || currentLean >= 10f)
                {
                    currentFallTime -= Time.deltaTime;
                    if(currentFallTime <= 0f)
                    {
                        // The timer is refilled, so staying at the edge counts another fall every
                        // fallTimeout seconds.
                        timesFallen++;
                        currentFallTime = fallTimeout;

                        SoundManager.Instance.PlayFX("FX/StumbleTreadmill 01", 1f);
                        playerAnimator.SetTrigger(AnimationConstants.Triggers.ActivityFail);
                    }
                }

                float targetLean = 5f;
                // The centered window is 4.8 to 5.2, and each second inside it adds
                // staminaPerSecond stamina.
                if (currentLean.IsWithin(targetLean - 0.2f, targetLean + 0.2f))
                {
                    StatsManager.Instance.AddResource(StatDataModel.EnumStatsType.STAMINA, staminaPerSecond * Time.deltaTime);

                    // Leaving the window does not reset the timer, so balance time adds up across
                    // visits; the pose changes on the first centered frame after it reaches 0.
                    if (currentBalanceTime <= 0f)
                    {
                        int currentPose = playerAnimator.GetInteger(AnimationConstants.Parameters.ActivityPose);

                        int newPose = Random.Range(minPose, maxPose);

                        // Draws again until the new pose differs from the current one.
                        while (currentPose == newPose)
                        {
                            newPose = Random.Range(minPose, maxPose);
                        }

                        // Recenters the lean to 5, stops the drift and refills both timers for the
                        // new pose.
                        playerLean = PoseLean.Balanced;

                        currentBalanceTime = balanceTimeout;
                        currentFallTime = fallTimeout;

                        playerAnimator.SetInteger(AnimationConstants.Parameters.ActivityPose, newPose);
                        playerAnimator.SetFloat(AnimationConstants.Parameters.ActivitySpeed, (float)playerLean);
                    }
                    else
                    {
                        currentBalanceTime = Mathf.Clamp(currentBalanceTime - Time.deltaTime, 0f, balanceTimeout);
                    }

                    // Near exact center the drift restarts in a random direction: Random.Range(0,
                    // 2) times 10 gives Left or Right.
                    if (currentLean.Approx(targetLean))
                    {
                        playerLean = (PoseLean)(Random.Range(0, 2) * (int)PoseLean.Right);
                    }

                    Utils.DebugLog.Warning("[GameStateYoga] Balanced!");
                }

                Utils.DebugLog.Info("[GameStateYoga] currentFallTime: {0} - currentBalanceTime: {1} - currentLean: {2} - playerLean: {3}",
                    currentFallTime, currentBalanceTime, currentLean, playerLean);
            }
        }
    }

    public override void RunState()
    {
        base.RunState();

        // Play starts with a random drift direction, Left or Right.
        playerLean = (PoseLean)(Random.Range(0, 2) * (int)PoseLean.Right);

        GUIManager.Instance.HUDYogaViewController.ActiveStopButton();
    }

    public override void TutorialState()
    {
        base.TutorialState();
        GUIManager.Instance.HUDYogaViewController.ActiveStopButton();
    }

    /// <summary>
    /// Moves the player onto the mat's position and recenters the lean with full timers before
    /// play.
    /// </summary>
    public override void ReadyState()
    {
        base.ReadyState();

        player.transform.position = propObject.PlayerPosition.transform.position;

        playerLean = PoseLean.Balanced;
        currentBalanceTime = balanceTimeout;
        currentFallTime = fallTimeout;

        playerAnimator.SetFloat(AnimationConstants.Parameters.ActivitySpeed, (float)playerLean);

        GUIManager.Instance.HUDYogaViewController.HideStopButton();
    }

    /// <summary>
    /// The lean is zeroed and the handler removed before YogaFinished is raised; the session is
    /// finished through PlayFabManager only after base.End.
    /// </summary>
    public override void End()
    {
        playerAnimator.SetFloat(AnimationConstants.Parameters.ActivitySpeed, 0.0f);

        LeanTouch.OnFingerDown -= OnFingerDown;

        GameEngine.Instance.EventManager.Raise(new GameEvents.YogaFinished() { TimesFallen = timesFallen, StaminaRecovered = Mathf.Abs(stamina.Value - initialStamina) });

        base.End();

        PlayFabManager.Instance.FinishYogaSession();
    }

    #endregion

    #region Touch Events
    /// <summary>
    /// A left-half tap raises the lean and a right-half tap lowers it, each refilling the fall
    /// timer; the drift then turns toward the side of center the lean is on.
    /// </summary>
    public void OnFingerDown(LeanFinger touch)
    {
        if (GUIManager.Instance.TouchHUD(UnityEngine.Input.mousePosition) || touch.IsOverGui)
            return;

        if (currentState == State.Playing)
        {
            float currentLean = playerAnimator.GetFloat(AnimationConstants.Parameters.ActivitySpeed);

            TapSide side = (touch.ScreenPosition.x < Screen.width / 2f) ? TapSide.Left : TapSide.Right;

            if (side == TapSide.Left)
            {
                currentLean += currentTapAmount;
                currentFallTime = fallTimeout;
            }
            else if (side == TapSide.Right)
            {
                currentLean -= currentTapAmount;
                currentFallTime = fallTimeout;
            }

            currentLean = Mathf.Clamp(currentLean, 0f, 10f);

            // At exactly 5 the drift direction is left unchanged.
            if (currentLean < 5f && (playerLean != PoseLean.Left))
            {
                playerLean = PoseLean.Left;
            }
            else if (currentLean > 5f && (playerLean != PoseLean.Right))
            {
                playerLean = PoseLean.Right;
            }

            playerAnimator.SetFloat(AnimationConstants.Parameters.ActivitySpeed, currentLean);
        }
    }
    #endregion
}
