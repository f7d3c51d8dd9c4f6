/*
 * Decides when a free gift object appears in the world and which incentive it carries, and when
 * the rate-us prompt is shown. Counters and timestamps live in UserDataManager, so they persist
 * between sessions, while limits come from SettingsGlobalsManager with fixed fallbacks until
 * settings are ready. SetData starts an async prefab load that sets ready. LateUpdate then runs a
 * one-time start-of-session pass, restoring a pending gift and counting sessions for rate-us, and
 * after that spawns gifts each time the wait expires. Incentive choice goes from the player's
 * hunger, stamina, sleep and active powerups down to a random pick from the matching list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UI;
using UI.Popups.Controllers;
using System.Linq;
using TimeSpan = System.TimeSpan;
using System;
using Utils;

public class IncentivesManager : DataManagerSingleton<IncentivesManager, IncentivesDataModel>, ManagerInterface {
    /// <summary>
    /// Set only at the end of LoadResources; until then LateUpdate does nothing, and no gift can be
    /// created before the prefab has loaded.
    /// </summary>
    private bool ready;
    /// <summary>
    /// Selects the one-time start-of-session branch in LateUpdate. It is cleared as soon as the
    /// other managers are ready, even if the tutorial then blocks the rest of that pass.
    /// </summary>
    private bool firstReadyUpdate = true;

    private GameObject giftPrefab;
    /// <summary>
    /// The gift spawned most recently, used by ShowGift; GiftOpened clears it.
    /// </summary>
    private GiftIncentive currentGift;

    public PopupFreeGiftViewController giftPopup;

    /// <summary>
    /// Number of sessions to count before rate-us is shown; 5 while settings are not yet loaded.
    /// </summary>
    public int RateUsSessionCounter {
        get {
            if(!MonoBehaviourSingleton<SettingsGlobalsManager>.Instance.Ready()) return 5;
            return MonoBehaviourSingleton<SettingsGlobalsManager>.Instance.GetSettings("RateUsSessionCounter").GetProperty<int>("Time");
        }
    }

    /**
     * Helper
     */ 
    public int CurrentRateUsCounter {
        get {
            // Counts sessions toward RateUsSessionCounter and persists in user data. LateUpdate
            // raises it at most once per run.
            return MonoBehaviourSingleton<UserDataManager>.Instance.GetUserData<int>("CurrentRateUsCounter", 0);
        }
        set {
            MonoBehaviourSingleton<UserDataManager>.Instance.SetUserData<int>("CurrentRateUsCounter", value);
        }
    }

    public bool RateUsBackToShow {
         get {
            // When true, a player who declined or skipped the prompt has the counter reset, so
            // rate-us can come back after another full cycle.
            if(!MonoBehaviourSingleton<SettingsGlobalsManager>.Instance.Ready()) return false;
            return MonoBehaviourSingleton<SettingsGlobalsManager>.Instance.GetSettings("RateUsBackToShow").GetProperty<bool>("Active");
         }
     }


    public bool RateUsShown {
        get {
            return MonoBehaviourSingleton<UserDataManager>.Instance.GetUserData<bool>("RateUsShown");
        }
        set {
            MonoBehaviourSingleton<UserDataManager>.Instance.SetUserData<bool>("RateUsShown", value);
        }
    }

    /**
     * Limit how many times per day should
     * the social share for incentive should be shown
     */ 
    public int LimitGiftShareUser {
        get {
            if(!MonoBehaviourSingleton<SettingsGlobalsManager>.Instance.Ready()) return 2;
            return MonoBehaviourSingleton<SettingsGlobalsManager>.Instance.GetSettings("IncentiveInfo").GetProperty<int>("GiftShareUser");
        }
    }

    /**
     * Reset Selfie counter in certain amount of seconds
     */
    public long SecondsForResetSelfie {
        get {
            // Fallback of 21600 seconds, six hours, until the IncentiveInfo settings are
            // available.
            if(!MonoBehaviourSingleton<SettingsGlobalsManager>.Instance.Ready()) return 21600L;
            return MonoBehaviourSingleton<SettingsGlobalsManager>.Instance.GetSettings("IncentiveInfo").GetProperty<long>("SecondsForResetSelfie");
        }
    }

    
    /**
     * Helper
     */
    public int ShareSelfieCounter {
        get {
            return MonoBehaviourSingleton<UserDataManager>.Instance.GetUserData<int>("ShareSelfieCounter", 0);
        }
        set {
            MonoBehaviourSingleton<UserDataManager>.Instance.SetUserData<int>("ShareSelfieCounter", value);
        }
    }

    /**
     * Amount of seconds to wait until showing new Free gift
     */ 
    public long SecondsForNextFreeGift {
        get {
            // -1 until settings are ready, and SecondsUntilNextFreeGift uses it as its clamp
            // limit.
            if(!MonoBehaviourSingleton<SettingsGlobalsManager>.Instance.Ready()) return -1L;
            return MonoBehaviourSingleton<SettingsGlobalsManager>.Instance.GetSettings("IncentiveInfo").GetProperty<long>("SecondsForNextFreeGift");
        }
    }
    
	
    public bool HasFreeGiftOnScreen {
        get {
            // Persisted so that a gift left unopened when the game closed is recreated at the next
            // session start.
            return MonoBehaviourSingleton<UserDataManager>.Instance.GetUserData<bool>("HasFreeGiftOnScreen", false);
        }
        set {
            MonoBehaviourSingleton<UserDataManager>.Instance.SetUserData<bool>("HasFreeGiftOnScreen", value);
		}
    }
	
	
	/**
     * Helper
	 */ 
	public long ElapsedGiftWasOpenedTime {
        get {
            // -1 means no gift time has been saved yet. The setter stores any non-positive value
            // as 0.
            return MonoBehaviourSingleton<UserDataManager>.Instance.GetUserData<long>("ElapsedGiftWasOpenedTime", -1L);
        }
        set {
            MonoBehaviourSingleton<UserDataManager>.Instance.SetUserData<long>("ElapsedGiftWasOpenedTime", value > 0 ? value : 0);
        }
    }

	/**
     * Helper
	 * This method save the time in seconds when the user shares a selfie
	 */ 
    public long ElapsedShareSelfieTime {
        get {
            // -1 means no selfie share has been saved yet. The setter stores any non-positive
            // value as 0.
            return MonoBehaviourSingleton<UserDataManager>.Instance.GetUserData<long>("ElapsedShareSelfieTime", -1L);
        }
        set {
            MonoBehaviourSingleton<UserDataManager>.Instance.SetUserData<long>("ElapsedShareSelfieTime", value > 0 ? value : 0);
        }
    }
	

    /**
     * Return time in seconds for reset the share selfie counter
     */ 
    public long SecondsUntilResetShareSelfie { 
        get {
            // Client time
            long unixTime = TimeUtils.Timestamp;
            // Substract now client time and save time
            long ellapsed = unixTime - ElapsedShareSelfieTime;

            // Reset ShareCounter time minus elapsed time
            long time = SecondsForResetSelfie - ellapsed;

            // Example: reset period 21600, share saved 1000 seconds ago gives 20600. With no share
            // saved (-1), the elapsed time is now + 1, the result goes negative and clamps to 0,
            // so LateUpdate keeps the counter at 0.
            if(time < 0)
                time = 0;

            // Caps the result at the full period if the saved timestamp lies in the future, such
            // as after a client clock change.
            if(time > SecondsForResetSelfie)
                time = SecondsForResetSelfie;
            

            return time;
        }
    }

	 /**
     * Return time in seconds for get another gift
     */ 
    public long SecondsUntilNextFreeGift { 
        get {
			// Client time
			long unixTime = TimeUtils.Timestamp;
            // Substract now client time and save time
			long ellapsed = unixTime - ElapsedGiftWasOpenedTime;

            // Wait time minus elapsed time
			long time = SecondsForNextFreeGift - ellapsed;
			// Example: wait 3600, gift saved 600 seconds ago gives 3000. Once the wait has passed
			// the result is 0 and LateUpdate spawns a new gift.
			time = MathUtils.Clamp(time, 0L, SecondsForNextFreeGift);

			return time;
        }
    }
	
	
    public override void Awake()
    { 
        MonoBehaviourSingleton<GameEngine>.Instance.AddManager(this);
        base.Awake();
    }

    public override void SetData(string data) {
        // The base class parses the data first; only then does the prefab load start, which ends
        // by setting ready.
        base.SetData(data);
        StartCoroutine("LoadResources");
    }

    public void Initialize() {
        // Rate-us answers arrive as events, and OnRateUsEvent turns them into the persisted
        // RateUsShown flag and counter.
        MonoBehaviourSingleton<GameEngine>.Instance.EventManager.AddListener<GameEvents.RateUsEvent>(OnRateUsEvent);
    }
    
    public void PostInitialize() {}

	public bool Ready() {
		return ready;
	}

	private IEnumerator LoadResources() {
        ResourceRequest request = Resources.LoadAsync<GameObject>("GiftIncentive");

		yield return request;

		// After yielding on a ResourceRequest the request is complete. If the asset is not a
		// GameObject, the "as" cast leaves giftPrefab null.
		if (request.isDone) {
			giftPrefab = request.asset as GameObject;

			DebugLog.Info("[IncentivesManager] done loading resources");
		}
		
		// Set whether or not the prefab was found, so Ready never waits forever.
		ready = true;
	}
	
	public void ResetIncentiveOpenedTS() {
        // Restarts the free gift countdown from now, the same as SaveTSFreeChestOpened.
        ElapsedGiftWasOpenedTime = TimeUtils.Timestamp;
	}
	

    public void LateUpdate() {
	    // The settings and stats singletons are checked for null on each frame because their
	    // properties are read below.
	    if(!ready) return;
        if (MonoBehaviourSingleton<SettingsGlobalsManager>.Instance == null || MonoBehaviourSingleton<StatsManager>.Instance == null)
            return;
        if (firstReadyUpdate) {
            if (MonoBehaviourSingleton<SettingsGlobalsManager>.Instance.Ready()
                && MonoBehaviourSingleton<StatsManager>.Instance.ReadyCurrentStats()
                && MonoBehaviourSingleton<TutorialManager>.Instance.Ready()
            ) {
                firstReadyUpdate = false;
                // While a tutorial is running or the main tutorial is unfinished, the
                // start-of-session work is skipped for this run, because firstReadyUpdate is
                // already false.
                if (MonoBehaviourSingleton<TutorialManager>.Instance.CurrentTutorial != null ||
                    !MonoBehaviourSingleton<TutorialManager>.Instance.IsMainTutorialFinished())
                    return;

                // A gift still flagged as on screen from the last session is recreated, since the
                // object itself was not saved. The flag is cleared first, so a gift that cannot
                // show now comes on a later frame.
                if (HasFreeGiftOnScreen) {
                    HasFreeGiftOnScreen = false;
                    ShowNewIncentive();
                }

                // Runs once per session until the player rates. Example: threshold 5, stored count
                // 4 becomes 5 and the prompt is shown. In a later session the count becomes 6, and
                // if RateUsBackToShow is on it resets to 0, so the prompt returns five sessions
                // later.
                if (!RateUsShown) {
                    CurrentRateUsCounter++;
                    if (CurrentRateUsCounter == RateUsSessionCounter) {
                        ShowRateUs();
                    } else if (CurrentRateUsCounter > RateUsSessionCounter && RateUsBackToShow) {
                        CurrentRateUsCounter = 0;
                    }
                }
            }
        }
        else
        {
            // Later frames spawn a gift only when none is flagged on screen and the countdown
            // saved at the last creation or opening has run out.
            if (!HasFreeGiftOnScreen && SecondsUntilNextFreeGift <= 0)
            {
                ShowNewIncentive();
            }
        }

        // Checked on every ready frame, including the first pass, so the selfie share counter
        // clears as soon as its reset period has elapsed.
        if (SecondsUntilResetShareSelfie <= 0) {
            ShareSelfieCounter = 0;
        }
    }

    public IncentivesDataModel GetRandomIncentive() {
        // Get all list except for all LEVELUP
        List<IncentivesDataModel> list = itemList.Where(e => e.EPlaceType != IncentivesDataModel.EnumPlaceType.LEVELUP).ToList();
        int ran = UnityEngine.Random.Range(0, list.Count);
        return list[ran];
    }

    /// <summary>
    /// Picks a place from the player's state and returns a random incentive for it. The sleeping
    /// state never counts as tired, full stamina with no other need picks the gym, and no match
    /// falls back to GetRandomIncentive.
    /// </summary>
    public IncentivesDataModel GetRandomByUserState(GameStateManager.GameState state) {
        var placeType = IncentivesDataModel.EnumPlaceType.NONE;

        SettingsGlobalsDataModel model = MonoBehaviourSingleton<SettingsGlobalsManager>.Instance.GetSettings("ThinkingBubbleInfo");
        float currentFood = MonoBehaviourSingleton<StatsManager>.Instance.GetPercentResource(StatDataModel.EnumStatsType.FOOD);
        float currentEnergy = MonoBehaviourSingleton<StatsManager>.Instance.GetPercentResource(StatDataModel.EnumStatsType.STAMINA);
        // The settings hold whole percentages. Example: HungerPercent 30 becomes 0.3, so a food
        // level of 0.25 counts as hungry.
        float energyPercent = model.GetProperty<float>("StaminaPercent") / 100f;
        float foodPercent = model.GetProperty<float>("HungerPercent") / 100f;
        bool localHungry = currentFood <= foodPercent;
        bool isSleeping = state.GetType() == typeof(GameStateSleep);
        bool localTired = currentEnergy <= energyPercent && !isSleeping;
        if (localTired && localHungry)
        {
            // When both hungry and tired, the lower resource wins. On a tie the bedroom is chosen.
            if (currentFood < currentEnergy)
                placeType = IncentivesDataModel.EnumPlaceType.KITCHEN;
            else
                placeType = IncentivesDataModel.EnumPlaceType.BEDROOM;
        }
        else if (localHungry)
        {
            placeType = IncentivesDataModel.EnumPlaceType.KITCHEN;
        }
        else if (localTired)
        {
            placeType = IncentivesDataModel.EnumPlaceType.BEDROOM;
        }
        else if (MonoBehaviourSingleton<StatsManager>.Instance.IsFullResource(StatDataModel.EnumStatsType.STAMINA))
        {
            placeType = IncentivesDataModel.EnumPlaceType.GYM;
        }

        if (placeType == IncentivesDataModel.EnumPlaceType.NONE) return GetRandomIncentive();

        // The filters below drop incentives that would grant a powerup already running, where
        // remaining time above 0 or -1 counts as active, and drop yoga when the player cannot play
        // it now.
        var list = itemList.Where(e => e.EPlaceType == placeType).ToList();
        
        // no weight gain
        if (MonoBehaviourSingleton<PowerupItemsManager>.Instance.RemainingTimeNoWeightGain > 0 || MonoBehaviourSingleton<PowerupItemsManager>.Instance.RemainingTimeNoWeightGain == -1)
        {
            // filter by time left
            list = list.Where(e => !e.Category.Equals("noweightgain")).ToList();
        }

        // double weight loss
        if (MonoBehaviourSingleton<PowerupItemsManager>.Instance.RemainingTimeDoubleWeightLoss > 0 || MonoBehaviourSingleton<PowerupItemsManager>.Instance.RemainingTimeDoubleWeightLoss == -1)
        {
            // filter by time left
            list = list.Where(e => !e.Category.Equals("doubleweightloss")).ToList();
        }

        // yoga, once a day
        if (!MonoBehaviourSingleton<PlayerManager>.Instance.CanPlayYoga)
        {
            list = list.Where(e => !e.Category.Equals("yoga")).ToList();
        }
        
        // At least one incentive must survive the filters for the chosen place.
        int ran = UnityEngine.Random.Range(0, list.Count);
        return list[ran];
    }

    public IncentivesDataModel GetRandomIncentiveByCategory(IncentivesDataModel.EnumIncentiveType category) {
        // Like the place variant below, this needs at least one incentive of the requested kind.
        List<IncentivesDataModel> list = itemList.Where(e => e.EIncentiveType == category).ToList();
        int ran = UnityEngine.Random.Range(0, list.Count);
        return list[ran];
    }

    public IncentivesDataModel GetRandomIncentiveByPlace(IncentivesDataModel.EnumPlaceType place) {
        List<IncentivesDataModel> list = itemList.Where(e => e.EPlaceType == place).ToList();
        int ran = UnityEngine.Random.Range(0, list.Count);
        return list[ran];
    }

    /**
     * Save elapsed time for when Client shares a selfie
     */ 
    public void SaveShareSelfieCounterTime() {
        ElapsedShareSelfieTime = TimeUtils.Timestamp;
    }

    public void SaveTSFreeChestOpened() {
        ElapsedGiftWasOpenedTime = TimeUtils.Timestamp;
    }

    /**
     * Show new incentive. 
     */ 
    void ShowNewIncentive() {
        // During a gym activity no gift is made and the flag stays false, so the else branch of
        // LateUpdate tries again on a later frame.
        if (MonoBehaviourSingleton<GameStateManager>.Instance.PlayerIsInGymActivity)
        {
            return;
        }

        HasFreeGiftOnScreen = true;
        CreateNewIncentive();
    }

    /// <summary>
    /// A sleeping player always gets a bedroom incentive. Otherwise NONE lets the player's state
    /// decide, and any other category forces that category.
    /// </summary>
    public void CreateNewIncentive(IncentivesDataModel.EnumIncentiveType category = IncentivesDataModel.EnumIncentiveType.NONE) {
        GameStateManager.GameState state = MonoBehaviourSingleton<GameStateManager>.Instance.currentGameState;
        IncentivesDataModel newIncentive;
        if (MonoBehaviourSingleton<PlayerManager>.Instance.IsSleeping) {
            newIncentive = GetRandomIncentiveByPlace(IncentivesDataModel.EnumPlaceType.BEDROOM);
        } else if (category == IncentivesDataModel.EnumIncentiveType.NONE) {
            newIncentive = GetRandomByUserState(state);
        } else {
            newIncentive = GetRandomIncentiveByCategory(category);
        }

        // Needs the prefab from LoadResources. DontDestroyOnLoad keeps the gift across scene
        // loads, as HasFreeGiftOnScreen expects.
        GameObject go = Instantiate(giftPrefab);
        DontDestroyOnLoad(go);

        // Sleeping uses the secondary spot and an awake bedroom gift uses the regular one. Other
        // places choose by a coin flip, since Range(0, 2) returns 0 or 1.
        if (MonoBehaviourSingleton<PlayerManager>.Instance.IsSleeping) {
            go.transform.position = newIncentive.GiftSecondaryPosition();
        } else if (newIncentive.EPlaceType == IncentivesDataModel.EnumPlaceType.BEDROOM) {
            go.transform.position = newIncentive.GiftRegularPosition();
        } else {
            int random = UnityEngine.Random.Range(0, 2);
            go.transform.position = random == 0 ? newIncentive.GiftRegularPosition() : newIncentive.GiftSecondaryPosition();
        }

        currentGift = go.GetComponent<GiftIncentive>();
        currentGift.SetData(newIncentive);

        // Saving the time at creation restarts the countdown that LateUpdate compares against.
        SaveTSFreeChestOpened();
    }

	
	public void ResetIncentiveValues() {
		SaveTSFreeChestOpened();
	}

	
	public void GiftOpened() {
		// Clearing the flag and restarting the countdown lets LateUpdate spawn the next gift once
		// SecondsForNextFreeGift has passed.
		HasFreeGiftOnScreen = false;
		currentGift = null;

		SaveTSFreeChestOpened();
    }

    public void ShowGift()
    {
        // Does nothing if no gift has been created yet or the last one was opened.
        if (currentGift != null) {
            currentGift.ShowGiftObject();
        }
    }

    public bool IsGiftPopupShown() {
        return giftPopup != null && giftPopup.IsShown;
    }

    public void HideGiftPopup() {
        if(giftPopup != null )
            giftPopup.HidePopupView();
    }

    public void ShowRateUs() {
        MonoBehaviourSingleton<GUIManager>.Instance.ActivateRateUs(true);
    }

    void OnRateUsEvent(GameEvents.RateUsEvent e) {
        // Rating ends the prompt for good, because LateUpdate only counts while RateUsShown is
        // false. Declining keeps it pending, and with RateUsBackToShow the session count starts
        // over.
        if(e.Rated) {
            RateUsShown = true;
        }
        else {
            RateUsShown = false;
            if(RateUsBackToShow) {
                CurrentRateUsCounter = 0;
            }
        }
    }
}
