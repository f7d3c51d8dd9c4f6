/*
 * Forwards game events, session progress and explicit tracking calls to Fabric Answers analytics.
 * Awake registers the object with GameEngine, and Start subscribes one lambda per game event type
 * on the engine's EventManager. PostInitialize records a baseline of time, weight and coins. Pause
 * and quit log the change from that baseline, and resume takes a new one. The handlers share
 * shopOpenedDate, activityStartDate and hasBought, so shop and activity timings depend on the
 * opening event having fired first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Fabric.Answers;

public class AnalyticsManager : MonoBehaviourSingleton<AnalyticsManager>, ManagerInterface
{
    public delegate void OnContentShow();

    public enum TrackableEvent {
        Inventory_Opened,
        Shop_TimeUntilPurchase
    }

    /// <summary>
    /// Set only by PostInitialize, so pause and quit log nothing until the session baseline fields
    /// have been filled.
    /// </summary>
    private bool initialized = false;

    /// <summary>
    /// Nothing here sets this back to false. After the first purchase, TimeUntilPurchase is not
    /// logged again for this instance, and ShopClosed reports true from then on.
    /// </summary>
    private bool hasBought = false;

    public void Awake()
    {
        MonoBehaviourSingleton<GameEngine>.Instance.AddManager(this);
    }

    public void Start()
    {
        // The FAT case only breaks, so resource events currently produce no analytics call.
        MonoBehaviourSingleton<GameEngine>.Instance.EventManager.AddListener <GameEvents.ResourcesEvent>(e =>{
            switch(e.ResourceType) {

            case Resource.ResourceType.FAT:
                break;
            }
        });

        MonoBehaviourSingleton<GameEngine>.Instance.EventManager.AddListener<GameEvents.GiftClaimed>(e=>{
            Answers.LogCustom("Gift Claimed", null);
        });

        MonoBehaviourSingleton<GameEngine>.Instance.EventManager.AddListener<GameEvents.ActivityBegins>(e=>{

            // ActivityEnds reads this to compute TimePlayed. If an end arrives with no earlier
            // begin, the field still holds default(DateTime), which is year 1, and the duration
            // becomes enormous.
            activityStartDate = DateTime.Now;

            Dictionary<string, object> metadata = new Dictionary<string, object>{
                {"Stamina", e.Stamina},
                {"Fat", e.Fat},
                {"Muscle", e.Muscle},
                {"Thin", e.Thin},
                {"XP", e.XP},
                {"PlayerLevel", e.PlayerLevel},
                {"ActivityLevel", e.ActivityLevel}
            };

            // The item id is used as the level name, so ActivityEnds must pass the same ItemId for
            // start and end to pair up.
            Answers.LogLevelStart(e.ItemId, metadata);
        });

        MonoBehaviourSingleton<GameEngine>.Instance.EventManager.AddListener<GameEvents.ActivityEnds>(e=>{

            // For example, a begin at 10:00:00 and an end at 10:01:30 give a TimePlayed of 90.
            TimeSpan playedTime = DateTime.Now - activityStartDate;

            double playedSeconds = playedTime.TotalSeconds;

            Dictionary<string, object> metadata = new Dictionary<string, object>{
                {"Stamina", e.Stamina},
                {"Fat", e.Fat},
                {"Muscle", e.Muscle},
                {"Thin", e.Thin},
                {"XP", e.XP},
                {"PlayerLevel", e.PlayerLevel},
                {"TimePlayed", playedSeconds}
            };

            Answers.LogLevelEnd(e.ItemId, e.Score, e.Perfect, metadata);
        });

        MonoBehaviourSingleton<GameEngine>.Instance.EventManager.AddListener<GameEvents.ActivityLevel>(e =>{
            Answers.LogCustom("ActivityLevel", new Dictionary<string, object>{
                {"Activity", e.ItemId},
                {"Level", e.Level}
            } );
        });

        MonoBehaviourSingleton<GameEngine>.Instance.EventManager.AddListener<GameEvents.ShopShown>(e => {
            // This is reset on every shop show, so the purchase timer measures from the most
            // recent opening, not the first.
            shopOpenedDate = DateTime.Now;
            
            Answers.LogCustom("ShopOpen", null);
        });

        MonoBehaviourSingleton<GameEngine>.Instance.EventManager.AddListener<GameEvents.ShopClosed>(e => {
            Answers.LogCustom("ShopClosed", new Dictionary<string, object>{
                {"HasBought", hasBought}
            });
        });

        MonoBehaviourSingleton<GameEngine>.Instance.EventManager.AddListener<GameEvents.ShopItemBougth> (e => {

            // Only the first purchase is timed. For example, if the shop opens and an item is
            // bought 12.5 seconds later, Time is 12.5 and later purchases skip this block.
            if(!hasBought)
            {
                TimeSpan timeUntilPurchase = DateTime.Now - shopOpenedDate;
                
                double secondsUntilPurchase = timeUntilPurchase.TotalSeconds;

                Answers.LogCustom("TimeUntilPurchase", new Dictionary<string, object>{
                    {"Time", secondsUntilPurchase}
                });

                hasBought = true;
            }

            // The currency string "Virtual" routes to a custom event, and any other currency is
            // logged as a real purchase marked successful. A null Currency would throw here before
            // either branch runs.
            if(e.Currency.Equals("Virtual"))
            {                
                Answers.LogCustom("VirtualPurchase", new Dictionary<string, object>{
                    {"Price", e.Price},
                    {"DisplayName", e.DisplayName},
                    {"ItemId", e.ItemId}
                });
            }
            else
            {
                // Price is cast to decimal because LogPurchase takes a decimal amount.
                Answers.LogPurchase((decimal)e.Price, e.Currency, true, e.DisplayName,  e.Type, e.ItemId, null);
            }
        });

        MonoBehaviourSingleton<GameEngine>.Instance.EventManager.AddListener<GameEvents.ShareMedia>(e =>
        {
            Answers.LogShare(e.Method, e.ContentName, e.ContentType, e.ContentId, null);
        });

        MonoBehaviourSingleton<GameEngine>.Instance.EventManager.AddListener<GameEvents.ChallengeComplete>(e =>{
            Answers.LogCustom("ChallengeCompleted", new Dictionary<string, object>{
                { "Description", e.ChallengeInfo.Description },
                { "Reward", e.ChallengeInfo.Reward }
            } );
        } );

        MonoBehaviourSingleton<GameEngine>.Instance.EventManager.AddListener<GameEvents.YogaFinished>(e=> {
            Answers.LogCustom("YogaActivity", new Dictionary<string, object>{
                { "TimesFallen", e.TimesFallen },
                { "StaminaRecovered", e.StaminaRecovered }
            } );
        });
    }

    DateTime shopOpenedDate;

    DateTime activityStartDate;

    public void Initialize()
    {
    }

	/// <summary>
	/// startDate, startingWeight and startingCoins form the baseline for the current foreground
	/// span. PostInitialize sets them and each resume overwrites them.
	/// </summary>
	DateTime startDate;

    float startingWeight;

    uint startingCoins;

	/// <summary>
	/// This must run before any pause or quit for session logging to happen, because it is the only
	/// place that sets initialized.
	/// </summary>
	public void PostInitialize()
    {
		startDate = DateTime.Now;

        startingWeight = MonoBehaviourSingleton<FitnessManager>.Instance.CurrentWeight;
        startingCoins = MonoBehaviourSingleton<InventoryManager>.Instance.Coins;

        initialized = true;
    }

    public bool Ready()
    {
        // This always reports ready, so it places no wait on whoever polls it.
        return true;
    }

	public void Update()
	{
		
	}

	/// <summary>
	/// On pause the elapsed span is logged. On resume a new baseline is taken, so each
	/// SessionProgress event covers only one foreground span.
	/// </summary>
	public void OnApplicationPause(bool paused)
	{
		if (initialized) {
			if (paused) {
				TimeSpan elapsed = DateTime.Now-startDate;

                // Coins is cast to long before the subtraction so that a loss comes out negative
                // instead of wrapping as uint. For example, 100 coins at the start and 40 now
                // gives -60.
                Answers.LogCustom("SessionProgress", new Dictionary<string, object>{
                    { "WeightChange", MonoBehaviourSingleton<FitnessManager>.Instance.CurrentWeight-startingWeight },
                    { "CoinChange", (long)MonoBehaviourSingleton<InventoryManager>.Instance.Coins-startingCoins },
                    { "TimePlayed", elapsed.TotalSeconds }
                } );
			} else {
				startDate = DateTime.Now;

                startingWeight = MonoBehaviourSingleton<FitnessManager>.Instance.CurrentWeight;
                startingCoins = MonoBehaviourSingleton<InventoryManager>.Instance.Coins;
			}
		}
	}

	/// <summary>
	/// This logs the same SessionProgress payload as a pause, measured from the latest baseline.
	/// </summary>
	public void OnApplicationQuit()
	{
		if (initialized) {
			TimeSpan elapsed = DateTime.Now-startDate;
			
            Answers.LogCustom("SessionProgress", new Dictionary<string, object>{
                { "WeightChange", MonoBehaviourSingleton<FitnessManager>.Instance.CurrentWeight-startingWeight },
                { "CoinChange", (long)MonoBehaviourSingleton<InventoryManager>.Instance.Coins-startingCoins },
                { "TimePlayed", elapsed.TotalSeconds }
            } );
		}
	}

    /// <summary>
    /// Device model and type are always attached, while Extra is added only when it is neither null
    /// nor empty.
    /// </summary>
    public void TrackLogin(string method, bool success, string extra=null)
    {
        var customAttributes = new Dictionary<string, object> {
            {"DeviceModel", SystemInfo.deviceModel},
            {"DeviceType", SystemInfo.deviceType.ToString ()}
        };

        if(!string.IsNullOrEmpty(extra))
        {
            customAttributes.Add("Extra", extra);
        }

        Answers.LogLogin(method, success, customAttributes);
    }

    public void TrackSignup()
    {
        var customAttributes = new Dictionary<string, object> {
            {"DeviceModel", SystemInfo.deviceModel},
            {"DeviceType", SystemInfo.deviceType.ToString ()},
            {"OS", SystemInfo.operatingSystem}
        };

        Answers.LogSignUp("New Account", true, customAttributes);
    }

    public void TrackRateUs()
    {
        Answers.LogRating();
    }

    public void TrackCheckout(decimal price, string currency, int itemCount)
    {
        Answers.LogStartCheckout(price, null, itemCount);
    }

    public void TrackAddToCart(decimal price, string currency, string name, string type, string itemId)
    {
        Answers.LogAddToCart(price, null, name, type, itemId, null);
    }

    public void TrackView(string name, string type, string id)
    {
        Answers.LogContentView(name, type, id, null);
    }

    /// <summary>
    /// TrackHealthConnection, TrackHealthDataView and TrackAccountLink build the same single
    /// Provider attribute and differ only in the event name.
    /// </summary>
    public void TrackHealthConnection(string provider)
    {
        Dictionary<string, object> providerEvent = new Dictionary<string, object>{
            {"Provider", provider}
        };
        
        Answers.LogCustom("LinkHealthData", providerEvent);
    }

    public void TrackHealthDataView(string provider)
    {
        Dictionary<string, object> providerEvent = new Dictionary<string, object>{
            {"Provider", provider}
        };

        Answers.LogCustom("ViewHealthData", providerEvent);  
    }

    public void TrackAccountLink(string provider)
    {
        Dictionary<string, object> providerEvent = new Dictionary<string, object>{
            {"Provider", provider}
        };

        Answers.LogCustom("LinkAccount", providerEvent);  
    }

    /// <summary>
    /// TrackVideoTutorial and TrackSupport log their event with no attributes.
    /// </summary>
    public void TrackVideoTutorial()
    {
        Answers.LogCustom("VideoTutorialClicked", null);
    }

    public void TrackSupport()
    {
        Answers.LogCustom("SupportClicked", null);
    }
}
