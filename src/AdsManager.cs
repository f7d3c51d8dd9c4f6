/*
 * Runs the game's interstitial and rewarded-video ads through the Fyber SDK. Init starts the SDK
 * and builds a countdown per placement from the loaded item list, taking saved counts from user
 * data where they exist. PostInitialize then requests one ad of each format. SDK callbacks keep
 * the latest ready Ad for each format. Game state changes call ShowInterstitial, which lowers the
 * placement's counter and plays the stored interstitial when the counter reaches zero. Each
 * finished ad triggers a new request, and a fully watched rewarded video pays out through
 * PlayerManager.
 */
using FyberPlugin;
using UnityEngine;
using System.Collections.Generic;
using System;

public class AdsManager : DataManagerSingleton<AdsManager, AdsDataModel>, ManagerInterface {
    /// <summary>
    /// Becomes true only once SetData has received the data model, which is what Ready reports to
    /// the engine.
    /// </summary>
    bool ready = false;
    bool showEnjoyPopup = false;
    int awardedCoins = 0;

    Action _onFinished;

    /// <summary>
    /// Maps each placement to how many more triggers remain before an interstitial shows.
    /// Placements with frequency 0 are never added, so they never show an ad.
    /// </summary>
    Dictionary<string, int> currentFrequency = new Dictionary<string, int>();
    /// <summary>
    /// Stays null until the first state change, which is how OnChangeNewState recognises that the
    /// game has just opened.
    /// </summary>
    GameStateManager.GameState prevState = null;

    IncentivesDataModel.EnumIncentiveType incentiveType;

    /// <summary>
    /// Reads false while the inventory is not ready, so ads can still show before purchases are
    /// loaded.
    /// </summary>
    bool AdsRemoved {
        get {
            if (MonoBehaviourSingleton<InventoryManager>.Instance.Ready ())
                return MonoBehaviourSingleton<InventoryManager>.Instance.SpecialPackItems.Contains ("com.fitthefat2.removeads");

            return false;
        }
    }

    public override void Awake () {
        MonoBehaviourSingleton<GameEngine>.Instance.AddManager (this);
        base.Awake ();
    }

    public override void SetData (string data) {
        base.SetData (data);
        ready = true;
    }

    public void Initialize() {
        Init ();
    }

    public void Init() {
        MonoBehaviourSingleton<GameEngine>.Instance.EventManager.AddListener <GameEvents.ChangeNewState> (OnChangeNewState);

        string appId = "";
        string securityToken = "";      

        appId = "YOUR_FYBER_APP_ID";
        securityToken = "YOUR_FYBER_SECURITY_TOKEN";

        Fyber.
        With(appId).
            WithSecurityToken(securityToken).
            Start();


        // Rebuilt from scratch on each call, so running Init again does not meet keys from an
        // earlier run.
        currentFrequency = new Dictionary<string, int> ();
        for (int i = 0; i < itemList.Count; i++) {
            string placement = itemList[i].Placement;
            int frequency = itemList[i].Frequency;

            // Ignore the ones with frequency 0
            if (frequency == 0)
                continue;

            // A count saved by SaveFrequencies wins over the configured value. For example, with
            // frequency 3 and a saved value of 1, the next trigger shows an ad.
            if (MonoBehaviourSingleton<UserDataManager>.Instance.HasUserData ("Ads" + placement))
                currentFrequency.Add (placement, MonoBehaviourSingleton<UserDataManager>.Instance.GetUserData<int> ("Ads" + placement, frequency));
            else
                currentFrequency.Add (placement, frequency);
        }
    }

    public void PostInitialize() {
        // Prefetches one ad of each format so that ShowInterstitial and ShowRewardedVideo have an
        // Ad ready.
        InterstitialRequester.Create().Request();

        RewardedVideoRequester.Create().NotifyUserOnCompletion (false).Request();
    }

    public bool Ready() {
        return ready;
    }

    public void OnEnable () {
        // These subscriptions are paired one for one with the removals in OnDisable.
        FyberCallback.NativeError += OnNativeExceptionReceivedFromSDK;
        FyberCallback.AdAvailable += OnAdAvailable;
        FyberCallback.AdNotAvailable += OnAdNotAvailable;
        FyberCallback.RequestFail += OnRequestFail;
        FyberCallback.AdStarted += OnAdStarted;
        FyberCallback.AdFinished += OnAdFinished;
    }

    public void OnDisable () {
        FyberCallback.NativeError -= OnNativeExceptionReceivedFromSDK;
        FyberCallback.AdAvailable -= OnAdAvailable;
        FyberCallback.AdNotAvailable -= OnAdNotAvailable;
        FyberCallback.RequestFail -= OnRequestFail;
        FyberCallback.AdStarted -= OnAdStarted;
        FyberCallback.AdFinished -= OnAdFinished;
    }

    public void OnNativeExceptionReceivedFromSDK(string message) {
        // Undoes the mute and fade applied in OnAdStarted, so a native failure does not leave the
        // game silent or faded.
        MonoBehaviourSingleton<SoundManager>.Instance.MuteAllExceptUI = false;
        UI.GUIManager.Instance.ShowFadeInOut (UI.Controllers.FadeState.FADE_OUT, Color.clear, 2f);
        Utils.DebugLog.Error ("[AdsManager] Fyber native exception: {0}", message);
    }
    
    public void ShowInterstitial (string placement) {
        if (AdsRemoved)
            return;

        // A running tutorial blocks the ad without lowering the counter.
        if (MonoBehaviourSingleton<TutorialManager>.Instance.CurrentTutorial != null)
            return;

        if (!currentFrequency.ContainsKey (placement)) {
            Utils.DebugLog.Info ("[AdsManager] No frequency for placement " + placement);
            return;
        }
      
        // With frequency 3, successive calls count down 2, 1, 0, and the third call shows the ad
        // and resets the counter to 3. With no ad loaded, the counter stays at or below zero, so
        // the next call tries again.
        currentFrequency [placement]--;
        Utils.DebugLog.Info ("[AdsManager] Placement: {0}, number of iterations: {1}", placement, currentFrequency [placement]);

        if (currentFrequency [placement] <= 0) {
            if (interstitialAd != null) {                
                var frequency = itemList.Find (p => p.Placement.Equals (placement)).Frequency;

                currentFrequency [placement] = frequency;
                interstitialAd.Start ();
                // Cleared so the same Ad is never started twice; the next one arrives through
                // OnAdAvailable after the new request.
                interstitialAd = null;
            } else {
                // Arms a single extra request in OnAdNotAvailable in case this one also comes back
                // empty.
                retryInterstitialRequest = true;
                InterstitialRequester.Create().Request();
            }    
        }
    }

    public void ShowRewardedVideo (IncentivesDataModel.EnumIncentiveType incentive, int coins, bool showEnjoy, bool comeFromNextLevelUI, bool awardIfNoVideo = false, Action OnFinished = null) {
        if (rewardedVideoAd != null) {
            // Kept for OnAdFinished, which pays the reward once the video was watched.
            incentiveType = incentive;
            awardedCoins = coins;
            showEnjoyPopup = showEnjoy;
            _onFinished = OnFinished;
            rewardedVideoAd.Start ();
            rewardedVideoAd = null;
        } else if (awardIfNoVideo) {
            MonoBehaviourSingleton<PlayerManager>.Instance.AddReward (incentive, coins, showEnjoy, OnFinished);
        }
    }

    void OnChangeNewState (GameEvents.ChangeNewState e) {
        // The first state change after start counts as opening the game.
        if (prevState == null)
            ShowInterstitial ("OpeningGame");
        else if (e.newState.GetType () == typeof(GameStateBedroom)) {
            if (prevState.GetType () == typeof(GameStateSleep))
                ShowInterstitial ("WakingUp");
            else            
                ShowInterstitial ("SceneTransition");
        } else if (e.newState.GetType () == typeof(GameStateGym)) {
            // Returning to the gym from one of its exercise states does not count as a scene
            // transition.
            if (prevState.GetType () != typeof(GameStateJumpRope)
                && prevState.GetType () != typeof(GameStateTreadmill)
                && prevState.GetType () != typeof(GameStateDumbbells)
                && prevState.GetType () != typeof(GameStateBoxing))
                ShowInterstitial ("SceneTransition");

        } else if (e.newState.GetType () == typeof(GameStateKitchen)) {
            // In the same way, coming back from eating or drinking does not count.
            if (prevState.GetType () != typeof(GameStateEatandDrink)
                && prevState.GetType () != typeof(GameStateDrinkPowerup))
                ShowInterstitial ("SceneTransition");
        }

        // Updated after every change, including changes that show no ad.
        prevState = e.newState;
    }

    public void SaveFrequencies() {
        // Writes each counter under the same "Ads" plus placement key that Init reads back.
        if (!AdsRemoved)
            foreach (var kvp in currentFrequency)
                MonoBehaviourSingleton<UserDataManager>.Instance.SetUserData<int> ("Ads" + kvp.Key, kvp.Value);
    }

    Ad rewardedVideoAd = null;
    Ad interstitialAd = null;

    /// <summary>
    /// Keeps only the most recent ready ad per format; other formats are ignored.
    /// </summary>
    private void OnAdAvailable(Ad ad) {
        Utils.DebugLog.Info ("[AdsManager] Fyber Ad available: {0}", ad.AdFormat.ToString ());
        if (ad.AdFormat == AdFormat.REWARDED_VIDEO)
            rewardedVideoAd = ad;
        else if (ad.AdFormat == AdFormat.INTERSTITIAL)
            interstitialAd = ad;
    }

    private void OnAdNotAvailable(AdFormat adFormat) {
        Utils.DebugLog.Info ("[AdsManager] Fyber Ad not available: {0}", adFormat);
        if (adFormat == AdFormat.REWARDED_VIDEO) {
            rewardedVideoAd = null;
            // The flag is cleared before requesting, so repeated not-available answers cause one
            // retry, not a loop. OnAdFinished sets it again.
            if (retryRewardRequest) {
                retryRewardRequest = false; 
                RewardedVideoRequester.Create().NotifyUserOnCompletion (false).Request();
            }
        } else if (adFormat == AdFormat.INTERSTITIAL) {
            interstitialAd = null;
            if (retryInterstitialRequest) {
                retryInterstitialRequest = false;
                InterstitialRequester.Create().Request();
            }
        }
            
    }

    private void OnRequestFail(RequestError error) {
        Utils.DebugLog.Info ("[AdsManager] Fyber rewarded video OnRequestError: {0}", error.Description);
        // Only the rewarded-video retry is attempted here, whatever format the failed request was
        // for.
        if (retryRewardRequest) {
            retryRewardRequest = false;
            RewardedVideoRequester.Create().NotifyUserOnCompletion (false).Request();
        }
    }

    private void OnAdStarted(Ad ad) {
        Utils.DebugLog.Info ("[AdsManager] Fyber Ad started: {0}", ad.AdFormat.ToString ());
        // The fade and mute last for the whole ad and are undone in OnAdFinished or
        // OnNativeExceptionReceivedFromSDK.
        UI.GUIManager.Instance.ShowFadeInOut (UI.Controllers.FadeState.FADE_IN, Color.clear, 2f);
        MonoBehaviourSingleton<SoundManager>.Instance.MuteAllExceptUI = true;
        if (ad.AdFormat == AdFormat.REWARDED_VIDEO) {
            rewardedVideoAd = null;
        } else if (ad.AdFormat == AdFormat.INTERSTITIAL) {
            interstitialAd = null;
        }
    }

    /// <summary>
    /// Both start true, so the first empty answer after startup is retried once.
    /// </summary>
    bool retryRewardRequest = true;
    bool retryInterstitialRequest = true;

    private void OnAdFinished(AdResult result) {
        Utils.DebugLog.Info ("[AdsManager] Fyber Ad finished: {0}", result.Message);
        MonoBehaviourSingleton<SoundManager>.Instance.MuteAllExceptUI = false;
        UI.GUIManager.Instance.ShowFadeInOut (UI.Controllers.FadeState.FADE_OUT, Color.clear, 2f);
        if (result.AdFormat == AdFormat.REWARDED_VIDEO) {
            // The reward is paid only when the status is OK and the message equals
            // "CLOSE_FINISHED". Closing early pays nothing and never runs _onFinished. The reward
            // uses the values stored by ShowRewardedVideo.
            if (result.Status == AdStatus.OK && result.Message == "CLOSE_FINISHED")
                MonoBehaviourSingleton<PlayerManager>.Instance.AddReward (incentiveType, awardedCoins, showEnjoyPopup, () => {
                    if (_onFinished != null)
                        _onFinished.Invoke();    
                });
            // Re-arms the retry and requests the next video, so a rewarded ad is usually loaded
            // for the next call.
            retryRewardRequest = true;    
            RewardedVideoRequester.Create().NotifyUserOnCompletion (false).Request();
        } else if (result.AdFormat == AdFormat.INTERSTITIAL) {
            retryInterstitialRequest = true;
            InterstitialRequester.Create().Request();
        }
    }
}
