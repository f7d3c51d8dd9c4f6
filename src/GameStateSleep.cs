/*
 * Drives the bedroom sleep activity as a per-frame state machine: Begin records the starting
 * stats, hooks touch input and either starts a jump-to-bed sequence or, when the player's sleeping
 * flag is already set, places the player on the bed at once. Update moves the player through
 * jumping onto the bed, sleeping until stamina is full or a touch asks to wake, landing back on
 * the floor, and finally handing control to a GameStateBedroom. The shouldStopSleeping flag is
 * shared by Begin, Update, the touch handler and PlayerWakeUp. While idle it marks a pending
 * request to start sleeping, and while asleep it marks a request to wake. End undoes the animator,
 * HUD, modifier and subscription changes and raises the closing event.
 */
using UnityEngine;
using System;
using GameEvents;
using UI.Controllers;
using UI;

#pragma warning disable 0618

public class GameStateSleep : GameStateActivity<ActivityProp>
{
    public enum PlayerState
    {
        Idle,
        RefuseToSleepAnimation,
        RotatingTowardsBed,
        waitAfterRotatingTowardsBed,
        WalkTowadsBed,
        RotatingTowardsCamera,
        JumpToBed,
        Sleeping,
        WalkTowadsInitialPos,
        LandOnFloor,
        WaitToWalk,
    }

    /// <summary>
    /// Floor point the player is snapped to after waking, just before the bedroom state takes over.
    /// </summary>
    Vector3 InitialPlayerPosition;

    /// <summary>
    /// Floor point beside the bed: the start of the jump onto the bed and the end of the landing
    /// lerp.
    /// </summary>
    Vector3 FinalPlayerPosition;

    Vector3 initialAngle;

    /// <summary>
    /// On-bed point derived from FinalPlayerPosition: x shifted by JumpToBedXOffset, y replaced by
    /// JumpToBedYOffest, z kept. For example, if Final is (3,0,5) with offsets 0.5 and 1, this
    /// gives (2.5,1,5).
    /// </summary>
    Vector3 jumpOffset = new Vector3();

    float angleToBeRotated = 0;

    float waitDelayForLanding = 0;

    /// <summary>
    /// Shared 0..1 lerp progress for the jump and the landing; PlayerWakeUp and the landing step
    /// reset it to 0.
    /// </summary>
    float walkDistanceLerpValue = 0;

    /// <summary>
    /// Dual-purpose flag: in Idle, true means a sleep attempt is pending for InitiateSleeping; in
    /// Sleeping, true makes Update call PlayerWakeUp. OnFingerDown ignores taps while it is true.
    /// </summary>
    bool shouldStopSleeping = false;

    /// <summary>
    /// Wake-up callback handed to the next GameStateBedroom as its BeginCallback; null leaves that
    /// callback unset.
    /// </summary>
    System.Action _endWakeupFinished = null;

    private LightMapSwitcher _lightmapSwitcher;

    public GameStateSleep(ActivityDataModel model)
        : base(model)
    {
        currentState = State.Invalid;
    }

    Transform player = null;

    Transform playerHipsTransform;

    PlayerState playerState = PlayerState.Idle;

    bool lightsOn = true;

    public override void Begin()
    {
        // Compared with the level in End to decide whether the reward popup reports a level-up.
        levelBeforeStart = PlayerManager.Instance.Level;

        if (!Player.Instance.TryGetBone(HumanBodyBones.Hips, out playerHipsTransform))
        {
            Utils.DebugLog.Warning("[GameStateSleep] Couldn't get Hips");
        }

        // Subscribes to the countdown only when no tutorial is running and this state's tutorial
        // is done. End unsubscribes unconditionally, which is harmless for C# events when no
        // handler was added.
        if (TutorialManager.Instance.CurrentTutorial == null &&
            TutorialManager.Instance.IsTutorialCompleted(tutorialIndex))
        {
            GUIManager.Instance.PopupCountdownViewController.OnCountdownFinishedEvent += OnCountdownFinished;
        }
        GUIManager.Instance.ActiveHUDGameStates(false, EGameState.Bedroom);

        Lean.LeanTouch.OnFingerDown += OnFingerDown;
        // Arms the pending sleep attempt that the first Update in Idle consumes.
        shouldStopSleeping = true;
        player = Player.Instance.transform;
        playerAnimator.SetInteger(AnimationConstants.Parameters.Activity, AnimationConstants.Activity.Sleep);

        Player.Instance.StopCurrentReaction();
        if (SleepActivityPropManager.Instance != null)
        {
            FinalPlayerPosition = SleepActivityPropManager.Instance.FinalPlayerPosition.position;
            InitialPlayerPosition = SleepActivityPropManager.Instance.InitialPlayerPosition.transform.position;
            // Bed positions are read only when the prop manager exists; otherwise the positions
            // keep their defaults.
            jumpOffset = new Vector3(
                 FinalPlayerPosition.x - AnimationConstants.Sleep.JumpToBedXOffset,
                   AnimationConstants.Sleep.JumpToBedYOffest,
                  FinalPlayerPosition.z);
        }

        // The sleeping flag is set and saved in the else branch below, so it can already be true
        // on entry. In that case the jump is skipped, the player goes straight to the bed, and the
        // full HUD is restored.
        if (PlayerManager.Instance.IsSleeping)
        {
            shouldStopSleeping = false;
            ForceSleep();
            GUIManager.Instance.ActiveHUDConfigSocial(true, true, true);
            GUIManager.Instance.ActiveHUDBubbles(true, true, true);
            GUIManager.Instance.ActiveHUDGameStates(true, EGameState.Bedroom);
        }
        else
        {
            GUIManager.Instance.ActiveHUDConfigSocial(true, false, true);
            PlayerManager.Instance.SetPlayerSleeping(true);
            GameEngine.Instance.SaveSettings();
        }

        // Paired with RemoveModifiers in End, so each Begin must be matched by an End.
        StatsManager.Instance.AddModifiers(propObject.DataModel.Modifiers);

        GameEngine.Instance.EventManager.Raise(new ActivityBegins()
        {
            ItemId = activityModel.ItemId,
            Stamina = StatsManager.Instance.GetCurrentResource(StatDataModel.EnumStatsType.STAMINA),
            Fat = StatsManager.Instance.GetCurrentResource(StatDataModel.EnumStatsType.FAT),
            Muscle = StatsManager.Instance.GetCurrentResource(StatDataModel.EnumStatsType.MUSCLE),
            Thin = StatsManager.Instance.GetCurrentResource(StatDataModel.EnumStatsType.THIN),
            XP = StatsManager.Instance.GetCurrentResource(StatDataModel.EnumStatsType.XP),
            PlayerLevel = (int)PlayerManager.Instance.Level,
            ActivityLevel = (int)ActivityManager.Instance.GetActivityLevel(activityModel.ItemId)
        });
    }

    public override void Update()
    {
        switch (playerState)
        {
            case PlayerState.Idle:
                {
                    // Runs every frame in Idle, but acts only while shouldStopSleeping is set. It
                    // clears the flag, so it acts once per request.
                    InitiateSleeping();
                    break;
                }
            case PlayerState.JumpToBed:
                {
                    UpdateCameraTarget();
                    AnimatorStateInfo state = Player.Instance.animator.GetCurrentAnimatorStateInfo(AnimationConstants.Layers.BaseLayer);
                    // Movement waits until the animator has actually entered the jump clip, so the
                    // lerp stays in sync with the animation.
                    if (state.IsName("Jump to Bed"))
                    {
                        jumpOffset = new Vector3(
                              FinalPlayerPosition.x - AnimationConstants.Sleep.JumpToBedXOffset,
                                AnimationConstants.Sleep.JumpToBedYOffest,
                               FinalPlayerPosition.z);
                        player.transform.position = Vector3.Lerp(FinalPlayerPosition, jumpOffset, walkDistanceLerpValue);
                        // Progress grows by CharecterWalkSpeed per second. With a speed of s, the
                        // move to jumpOffset takes about 1/s seconds.
                        walkDistanceLerpValue += AnimationConstants.Sleep.CharecterWalkSpeed * Time.deltaTime;
                        // Reaching the bed restores the HUD hidden in Begin and switches to
                        // Sleeping.
                        if (walkDistanceLerpValue >= 1.0f)
                        {
                            GUIManager.Instance.ActiveHUDBubbles(true, true, true);
                            GUIManager.Instance.ActiveHUDConfigSocial(true, true, true);
                            GUIManager.Instance.ActiveHUDGameStates(true, EGameState.Bedroom);

                            AdsManager.Instance.ShowInterstitial("SendSleep");

                            playerState = PlayerState.Sleeping;
                        }
                    }
                    break;
                }
            case PlayerState.Sleeping:
                {
                    UpdateCameraTarget();
                    if (!shouldStopSleeping)
                    {
                        // Full stamina ends sleep automatically. Until then, each frame's delta
                        // time is raised as a SleepTimeUpdate event.
                        if (StatsManager.Instance.IsFullResource(StatDataModel.EnumStatsType.STAMINA))
                        {
                            shouldStopSleeping = true;
                        }
                        else
                        {
                            Player.Instance.RemoveFacialExpression(true);
                            GameEngine.Instance.EventManager.Raise(new SleepTimeUpdate()
                            {
                                DeltaTime = Time.deltaTime
                            });
                        }
                    }

                    // Checked separately so that a tap or full stamina detected in this same frame
                    // wakes the player immediately.
                    if (shouldStopSleeping)
                    {
                        PlayerWakeUp();
                    }

                    break;
                }
            case PlayerState.LandOnFloor:
                {
                    UpdateCameraTarget();
                    // Counts down the delay set in PlayerWakeUp before moving. Then it lerps from
                    // the bed back to the floor at rate 2 per second, which takes about 0.5
                    // seconds.
                    if (waitDelayForLanding <= 0)
                    {
                        player.position = Vector3.Lerp(jumpOffset, FinalPlayerPosition, walkDistanceLerpValue);
                        walkDistanceLerpValue += (2.0f) * Time.deltaTime;
                        if (walkDistanceLerpValue >= 1.0f)
                        {
                            playerAnimator.SetInteger(AnimationConstants.Parameters.ActivitySleep, AnimationConstants.Sleep.WalkToInitial);
                            playerState = PlayerState.WalkTowadsInitialPos;
                            walkDistanceLerpValue = 0;
                        }
                    }
                    else
                    {
                        waitDelayForLanding -= Time.deltaTime;
                    }
                }
                break;
            case PlayerState.WalkTowadsInitialPos:
                {
                    UpdateCameraTarget();
                    // Snaps rather than walks to the initial position, then swaps to the bedroom
                    // state in the same frame.
                    player.position = InitialPlayerPosition;
                    playerState = PlayerState.Idle;
                    GameStateManager.GameState nextState = Activator.CreateInstance(typeof(GameStateBedroom)) as GameStateManager.GameState;
                    // Only attaches the callback when PlayerWakeUp was given one.
                    if (_endWakeupFinished != null)
                        nextState.BeginCallback = _endWakeupFinished;
                    GameStateManager.Instance.ChangeGameState(nextState);
                    Player.Instance.ResetCameraPosition();
                }
                break;
        }
    }

    /// <summary>
    /// Reverses Begin: unhooks input and the countdown, clears the animator's activity triggers and
    /// parameters, and restores the main music.
    /// </summary>
    public override void End()
    {
        Lean.LeanTouch.OnFingerDown -= OnFingerDown;
        GUIManager.Instance.PopupCountdownViewController.OnCountdownFinishedEvent -= OnCountdownFinished;
        playerAnimator.SetTrigger(AnimationConstants.Triggers.ActivityEnd);
        playerAnimator.ResetTrigger(AnimationConstants.Triggers.ActivityTrigger);
        playerAnimator.ResetTrigger(AnimationConstants.Triggers.ActivityMistake);
        playerAnimator.ResetTrigger(AnimationConstants.Triggers.ActivityFail);
        playerAnimator.SetInteger(AnimationConstants.Parameters.Activity, AnimationConstants.Activity.None);
        playerAnimator.SetFloat(AnimationConstants.Parameters.ActivitySpeed, 0);
        playerAnimator.SetBool(AnimationConstants.Parameters.IsSleeping, false);
        Player.Instance.RemoveFacialExpression(true);
        SoundManager.Instance.PlayMusic(SoundManager.Music.Main);

        if (propObject != null)
        {
            propObject.Stop();
            SmoothFollowCamera followCamera = Camera.main.GetComponentInChildren<SmoothFollowCamera>();
            followCamera.PopSettings();
        }
        // The reward popup uses the level captured in Begin and the coins computed for this run.
        if (GameStateManager.Instance.PlayerIsInGymActivity)
        {
            bool playerLevelUp = PlayerManager.Instance.Level > levelBeforeStart;
            int earnedCoins = CalculateCoins();
            GUIManager.Instance.ShowRewardActivity(noStamina, playerLevelUp, efficiencyRating, earnedCoins);
        }
        // Clears and saves the sleeping flag, so the next Begin takes the jump-to-bed path instead
        // of ForceSleep.
        PlayerManager.Instance.SetPlayerSleeping(false);

        StatsManager.Instance.RemoveModifiers(propObject.DataModel.Modifiers);

        GameEngine.Instance.SaveSettings();

        GameEngine.Instance.EventManager.Raise(new ActivityEnds()
        {
            ItemId = activityModel.ItemId,
            Stamina = StatsManager.Instance.GetCurrentResource(StatDataModel.EnumStatsType.STAMINA),
            Fat = StatsManager.Instance.GetCurrentResource(StatDataModel.EnumStatsType.FAT),
            Muscle = StatsManager.Instance.GetCurrentResource(StatDataModel.EnumStatsType.MUSCLE),
            Thin = StatsManager.Instance.GetCurrentResource(StatDataModel.EnumStatsType.THIN),
            XP = StatsManager.Instance.GetCurrentResource(StatDataModel.EnumStatsType.XP),
            PlayerLevel = (int)PlayerManager.Instance.Level
        });
    }

    /// <summary>
    /// Empty: this state does nothing when asked to apply the tired expression.
    /// </summary>
    public override void ApplyTiredFacialExpression()
    {

    }

    /// <summary>
    /// Eases the camera's local x 10% of the way toward the hips' local x on each call; the other
    /// axes are kept. For example, camera 0 and hips 1 give 0.1, then 0.19. Requires the hips bone
    /// found in Begin.
    /// </summary>
    void UpdateCameraTarget()
    {
        Vector3 cameraLocalPosition = Player.Instance.cameraTransform.localPosition;
        cameraLocalPosition.x = playerHipsTransform.localPosition.x;
        Player.Instance.cameraTransform.localPosition = Vector3.Lerp(Player.Instance.cameraTransform.localPosition, cameraLocalPosition, 0.1f);
    }

    void InitiateSleeping()
    {
        if (shouldStopSleeping)
        {
            // Full stamina plays the refusal animation instead of going to bed. Update has no case
            // for RefuseToSleepAnimation.
            if (StatsManager.Instance.IsFullResource(StatDataModel.EnumStatsType.STAMINA))
            {
                playerAnimator.SetTrigger(AnimationConstants.Triggers.ActivityFail);
                shouldStopSleeping = false;
                playerState = PlayerState.RefuseToSleepAnimation;
            }
            else
            {
                GotoBed();
                shouldStopSleeping = false;
            }
        }
    }

    void GotoBed()
    {
        playerState = PlayerState.JumpToBed;
        playerAnimator.SetInteger(AnimationConstants.Parameters.ActivitySleep, AnimationConstants.Sleep.JumpToBed);
        playerAnimator.SetTrigger(AnimationConstants.Triggers.ActivityTrigger);
    }

    /// <summary>
    /// Used when resuming an already-sleeping player: skips the jump and places them directly at
    /// jumpOffset in Sleeping.
    /// </summary>
    void ForceSleep()
    {
        playerState = PlayerState.Sleeping;
        playerAnimator.SetBool(AnimationConstants.Parameters.IsSleeping, true);
        playerAnimator.SetInteger(AnimationConstants.Parameters.ActivitySleep, AnimationConstants.Sleep.JumpToBed);
        player.position = jumpOffset;
    }

    /// <summary>
    /// Public entry point for waking, also reached from the alarm clock and from the
    /// shouldStopSleeping check in Sleeping. It recomputes the bed points from the prop manager,
    /// starts the get-up animation and the LandOnFloor countdown, turns the lights back on and
    /// hides the bedroom HUD.
    /// </summary>
    public void PlayerWakeUp(System.Action endWakeupFinished = null)
    {
        _endWakeupFinished = endWakeupFinished;
        FinalPlayerPosition = SleepActivityPropManager.Instance.FinalPlayerPosition.position;
        jumpOffset = new Vector3(
                 FinalPlayerPosition.x - AnimationConstants.Sleep.JumpToBedXOffset,
                   AnimationConstants.Sleep.JumpToBedYOffest,
                  FinalPlayerPosition.z);
        playerAnimator.SetInteger(AnimationConstants.Parameters.ActivitySleep, AnimationConstants.Sleep.GetUpFromBed);
        playerState = PlayerState.LandOnFloor;
        walkDistanceLerpValue = 0;
        waitDelayForLanding = AnimationConstants.Sleep.WaitDelayForLanding;
        // Cleared so OnFingerDown accepts no stale wake request while landing.
        shouldStopSleeping = false;
        SetOnLight();
        GUIManager.Instance.ActiveHUDConfigSocial(true, false, true);
        GUIManager.Instance.ActiveHUDGameStates(false, EGameState.Bedroom);
        GUIManager.Instance.ActiveHUDBedroom(false);
    }

    public void OnFingerDown(Lean.LeanFinger touch)
    {
        // Taps that land on the HUD or on GUI are ignored so they do not reach the room.
        if (GUIManager.Instance.TouchHUD(Input.mousePosition) || touch.IsOverGui)
        {
            return;
        }

        // Room taps are honoured only while idle or asleep and with no request already pending.
        if (playerState == PlayerState.Sleeping || playerState == PlayerState.Idle)
        {
            if (!shouldStopSleeping)
            {
                RaycastHit hit;
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                if (Physics.Raycast(ray, out hit))
                {
                    // Lights toggle; the clock rings and wakes the player; the bed or any
                    // TouchReaction object requests waking on the next Update.
                    if (hit.collider.tag == "InteractiveObject")
                    {
                        InteractiveObject interactiveObject = hit.collider.GetComponent<InteractiveObject>();
                        if (interactiveObject.Type == InteractiveObject.InteractiveType.LIGHTS)
                        {
                            SetLights(hit.collider.gameObject);
                        }
                        else if(interactiveObject.Type == InteractiveObject.InteractiveType.CLOCK)
                        {
                            SetAlarmClock(hit.collider.gameObject);
                        }
                        else if(interactiveObject.Type == InteractiveObject.InteractiveType.BED)
                        {
                            shouldStopSleeping = true;
                        }
                    }
                    else if (hit.collider.tag == "TouchReaction")
                    {
                        shouldStopSleeping = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Used on waking; it returns early when the lights are already on.
    /// </summary>
    void SetOnLight()
    {
        if (lightsOn)
        {
            return;
        }
        lightsOn = true;
        SleepActivityPropManager.Instance.LightsOn.gameObject.SetActive(lightsOn);
        SleepActivityPropManager.Instance.LightsOff.gameObject.SetActive(!lightsOn);
        // The lights were turned off through SetLights, which took the switcher.
        _lightmapSwitcher.SetLight(lightsOn);
        // Receives the inverse of lightsOn, so it is true while the lights are off.
        Player.Instance.SetWardrobeColor(!lightsOn);
    }

    /// <summary>
    /// Toggles between the lit and dark room objects, keeping exactly one of them active.
    /// </summary>
    void SetLights(GameObject lights)
    {
        lightsOn = !lightsOn;
        SleepActivityPropManager.Instance.LightsOn.gameObject.SetActive(lightsOn);
        SleepActivityPropManager.Instance.LightsOff.gameObject.SetActive(!lightsOn);
        // The switcher is taken from the first lights object touched and reused for every later
        // toggle.
        if (_lightmapSwitcher == null)
        {
            _lightmapSwitcher = lights.GetComponent<LightMapSwitcher>();
        }
        _lightmapSwitcher.SetLight(lightsOn);

        Player.Instance.SetWardrobeColor(!lightsOn);
    }

    /// <summary>
    /// Rings the clock only if it has an Animator, but wakes the player in either case.
    /// </summary>
    void SetAlarmClock(GameObject clock)
    {
        Animator clockAnimator = clock.transform.GetComponent<Animator>();
        if(clockAnimator)
        {
            clockAnimator.SetTrigger(AnimationConstants.Clock.ClockAlarm);
            SoundManager.Instance.PlayFX("FX/Alarm Clock", 1f, false, 0f);
        }

        PlayerWakeUp();
    }
}
