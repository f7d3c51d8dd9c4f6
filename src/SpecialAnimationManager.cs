/*
 * Plays idle and reaction animations on the player character based on how long the user has been
 * away or inactive. After data is set and PostInitialize runs, the first LateUpdate starts a
 * coroutine that waits for the player, stats and GUI managers and for the splash screen to clear.
 * It then plays one animation chosen from the time spent alone. Only after that does a randomly
 * timed short-inactivity reaction repeat and touch reactions become possible. Every finger down
 * resets the alone timer and the short-inactivity countdown, then may play a reaction for the
 * touched collider or a confused animation.
 */
using UnityEngine;
using System.Collections.Generic;
using Utils;
using System.IO.Compression;
using Lean;
using UI;
using System.Collections;
using System;

public class SpecialAnimationManager : DataManagerSingleton<SpecialAnimationManager, SpecialAnimationDataModel>, ManagerInterface
{
    /// <summary>
    /// inGame and ready must both be set, by PostInitialize and SetData, before LateUpdate does
    /// anything.
    /// </summary>
    private bool inGame;
    private bool firstReadyUpdate = true;
    private bool ready;

    /// <summary>
    /// Set once the after-inactivity animation has run or been skipped for sleep; it gates the
    /// short-inactivity countdown and touch reactions.
    /// </summary>
    private bool hasAnimationInactivityFinished;

    /// <summary>
    /// Seconds left before the next short-inactivity reaction.
    /// </summary>
    private float _currentInactivityMinorTime;

    public SpecialAnimationManager()
    {
    }

    public override void Awake()
    {
        GameEngine.Instance.AddManager(this);
        base.Awake();

        // Touches are routed to OnFingerDown from the moment this object wakes, independent of
        // ready and inGame.
        LeanTouch.OnFingerDown += OnFingerDown;
    }

    public override void SetData(string data)
    {
        base.SetData(data);
        ready = true;
    }

    public void Initialize()
    {
    }

    public void PostInitialize()
    {
        inGame = true;

        ResetInactivityMinorOneMinuteTime();
    }

    public bool Ready()
    {
        return ready;
    }

    public void LateUpdate()
    {
        if (ready && inGame)
        {
            // The flag makes the after-inactivity coroutine start only on the first qualifying
            // frame.
            if (firstReadyUpdate)
            {
                firstReadyUpdate = false;
                PlayInactivityTime();
            }

            // During a gym activity the countdown is frozen, not reset.
            if (GameStateManager.Instance.PlayerIsInGymActivity)
            {
                return;
            }

            if (hasAnimationInactivityFinished && !PlayerManager.Instance.IsSleeping)
            {
                _currentInactivityMinorTime -= Time.deltaTime;
                if (_currentInactivityMinorTime <= 0)
                {
                    // PlayLessOneMinuteInactivity rerolls the countdown itself, so this fires once
                    // per interval.
                    PlayLessOneMinuteInactivity();
                }
            }
        }
    }

    private void PlayInactivityTime()
    {
        StartCoroutine(PlayAnimCoroutine());
    }

    IEnumerator PlayAnimCoroutine()
    {
        // Polled once per frame until both singletons exist.
        while(PlayerManager.Instance == null || StatsManager.Instance == null)
        {
            yield return null;
        }

        // A sleeping player skips the animation but still unlocks the countdown and touch
        // reactions.
        if(PlayerManager.Instance.IsSleeping)
        {
            hasAnimationInactivityFinished = true;
            yield break;
        }

        // Waits while the GUI manager is missing or the splash screen view still exists.
        while (GUIManager.Instance == null || (GUIManager.Instance.HUDSplashScreenViewController.SplashScreenView != null))
        {
            yield return null;
        }

        // Wait till we can play an idle animation
        yield return new WaitForSeconds(2.0f);

        // The countdown is rerolled so the short-inactivity reaction does not fire right as this
        // animation starts.
        ResetInactivityMinorOneMinuteTime();

        // Start playing the reaction !         
        PlayAnimationAfterInactivity();

    }

    private SpecialAnimationDataModel ResetInactivityMinorOneMinuteTime()
    {
        SpecialAnimationDataModel animMinorInactivity = GetAnimationByCategory(SpecialAnimationDataModel.EnumAnimationType.LESS_ONE_MINUTE);
        if (animMinorInactivity != null)
        {
            // Float Random.Range includes both ends, e.g. bounds 20 and 50 give any value from 20
            // to 50; with no LESS_ONE_MINUTE entry the countdown is left as it was and null is
            // returned.
            _currentInactivityMinorTime = (UnityEngine.Random.Range((float)animMinorInactivity.MinInactivityTime, (float)animMinorInactivity.MaxInactivityTime));
            return animMinorInactivity;
        }
        return null;
    }

    private void PlayLessOneMinuteInactivity()
    {
        //Reset Animation
        SpecialAnimationDataModel animMinorInactivity = ResetInactivityMinorOneMinuteTime();

        // Without a LESS_ONE_MINUTE entry nothing plays, and the countdown stays at or below zero,
        // so this is retried every frame.
        if (animMinorInactivity == null)
        {
            return;
        }

        //Validate Stamina
        float currentPercentStamina = StatsManager.Instance.GetPercentResource(StatDataModel.EnumStatsType.STAMINA);

        // Low stamina, sleep or the yoga state skip the reaction; the countdown was already
        // rerolled above, so the next try waits a full new interval.
        if (currentPercentStamina <= 0.1f)
        {
            return;
        }

        //Validate Game Status
        if(PlayerManager.Instance.IsSleeping)
        {
            return;
        }

        //Validate Animation Status
        if (GameStateManager.Instance.IsInState<GameStateYoga>())
        {
            return;
        }

        int id = GetAnimationID(animMinorInactivity.RandomAnimation);
        // Only positive ids are played.
        if (id > 0)
        {
            Player.Instance.PlayReaction(id, false); 
        }
    }

    public SpecialAnimationDataModel GetRandomAnimation()
    {
        // The int Range excludes its upper bound, so the index runs from 0 to Count - 1; an empty
        // list gives 0 and the indexer throws.
        int randomIndex = UnityEngine.Random.Range(0, itemList.Count);
        return itemList[randomIndex];
    }

    private void PlayAnimationAfterInactivity()
    {

        string animName = string.Empty;
        double elapsedAloneTime = Timers.ElapsedAloneTime;
        // With no alone time nothing plays, but the flag below is still set.
        if (elapsedAloneTime > 0)
        {
            //if hungry define
            bool isHungry = StatsManager.Instance.GetCurrentResource(StatDataModel.EnumStatsType.FOOD) <= 0;
            if (isHungry)
            {
                SpecialAnimationDataModel animHungry = GetAnimationByCategory(SpecialAnimationDataModel.EnumAnimationType.HUNGER);
                // The hunger animation wins only once the alone time passes its MinInactivityTime;
                // a shorter absence falls back to the time-based choice.
                if (elapsedAloneTime > animHungry.MinInactivityTime)
                {
                    animName = animHungry.RandomAnimation;
                }
                else
                {
                    animName = GetAnimationByTime(elapsedAloneTime);
                }
            }
            else
            {
                animName = GetAnimationByTime(elapsedAloneTime);
            }

            int id = GetAnimationID(animName);
            if (id > 0)
            {

                Player.Instance.PlayReaction(id, false); 
            }
        }
        // Set on every path, so the countdown and touch reactions begin after the first attempt.
        hasAnimationInactivityFinished = true;
    
    }
    public void OnFingerDown(LeanFinger touch)
    {
        //Reset time after every input from the user
        Timers.ResetAloneTime();

        // The reroll happens before any early return, so every touch postpones the
        // short-inactivity reaction.
        ResetInactivityMinorOneMinuteTime();

        if (GUIManager.Instance.TouchHUD(Input.mousePosition))
        {
            // The player touched the HUD
            return;
        }

        // Do not play if the player pressed a 2d object
        if (touch.IsOverGui)
        {
            return;
        }

        if (Player.Instance.IsPlayingReaction(-1))
        {
            //is not time to idle
            return;
        }

        // Touch reactions need the after-inactivity step to be done and IsActivityPerfect to be
        // false.
        if (hasAnimationInactivityFinished && !PlayerManager.Instance.IsActivityPerfect)
        {
            //this time can be modofy
            double timeElapsed = (DateTime.Now - GameStateManager.Instance.LastChangeDate).TotalSeconds;
            // Only the bedroom, gym and eat-and-drink states react, and only more than 5 seconds
            // after the last state change.
            if (GameStateManager.Instance.IsInState<GameStateBedroom>() || GameStateManager.Instance.IsInState<GameStateGym>() || GameStateManager.Instance.IsInState<GameStateEatandDrink>())
            {
                if (timeElapsed > 5)
                {
                    RaycastHit hit;

                    Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                    AnimatorStateInfo stateInfo = Player.Instance.animator.GetCurrentAnimatorStateInfo(AnimationConstants.Layers.BaseLayer);
                    // The ray from the main camera through the pointer picks the touched collider.
                    // TouchReaction colliders play their own reaction, while other hits except
                    // InteractiveObject, and misses, play the confused animation, in each case
                    // only while the base layer state is tagged Idle.
                    if (Physics.Raycast(ray, out hit))
                    {
                        if (hit.collider.tag.Equals("TouchReaction"))
                        {
                            // Only play Reaction if is idle
                            if (stateInfo.IsTag("Idle"))
                            {
                                TouchReactionColliderData colliderData = hit.collider.GetComponent<TouchReactionColliderData>();
                                Player.Instance.PlayReaction(colliderData.Reaction, false);
                            }
                        }
                        //Mouth Open when we taps over the kid OTHER THAN HIS CHEST (TouchReactionColliderData)
                        else
                        {
                            if (!hit.collider.tag.Equals("InteractiveObject"))
                            {

                                // Only play Reaction if is idle
                                if (stateInfo.IsTag("Idle"))
                                {
                                    Player.Instance.PlayConfused();
                                }
                            }
                        }
                    }
                    else
                    {
                        // Only play Reaction if is idle
                        if (stateInfo.IsTag("Idle"))
                        {
                            Player.Instance.PlayConfused();
                        }
                    }
                }
            }
        }        
    }

    //Mthos for performing the validations to activate a special animation
    #region validations

    public int GetAnimationID(string anim)
    {
        return (int)EnumUtils.ToEnum<SpecialAnimationDataModel.EnumAnimationString>(anim);
    }

    /// <summary>
    /// Gets an specific animation by inactivity category
    /// </summary>
    /// <param name="animType">The Animation to associate</param>
    /// <returns></returns>
    public SpecialAnimationDataModel GetAnimationByCategory(SpecialAnimationDataModel.EnumAnimationType animType)
    {
        // Returns the first entry of that category, or null when none matches.
        return itemList.Find(e => e.EAnimationType == animType);
    }

    /// <summary>
    /// Gets an specific animation by App inactivity, it performs a range between 
    /// </summary>
    /// <param name="time">Seconds of inactivity</param>
    /// <returns></returns>
    private string GetAnimationByTime(double time)
    {
        // Ranges are open below and closed above, e.g. time 90 matches an entry with bounds 60 and
        // 90 but not one with 90 and 120; the first match in list order wins, and no match gives
        // an empty name.
        SpecialAnimationDataModel animInactivity = itemList.Find(e => time > e.MinInactivityRealTime && time <= e.MaxInactivityRealTime);
        if (animInactivity != null)
        {
            return animInactivity.RandomAnimation;
        }
        return string.Empty;
    }

    #endregion
}
