/*
 * Wraps the PlayFab client API for the game. It logs the device in and passes title data, catalog
 * items and inventory to the other singleton managers. It caches player data and statistics and
 * pushes changes back. Login leads to OnLogin, which processes the combined info payload, then
 * runs a cloud script for either a new account or a data migration before switching to the init
 * game state. Purchases, unlocks, level-ups and restores go through cloud scripts or purchase
 * calls whose results end in ProcessCloudScriptResult or FetchUserInventory and then in an
 * InventoryUpdateCallback, while cached data versions keep older cloud script output from
 * replacing newer data.
 */
using Fabric.Crashlytics;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using UI;
using System;
using System.Collections.Generic;
using UnityEngine;
using Utils;
using System.Text;
using System.Linq;

/// <summary>
/// Registers with GameEngine as a manager; Ready turns true only after two separate asynchronous
/// paths have finished, title data from login and the catalog load followed by its inventory fetch.
/// </summary>
public class PlayFabManager : MonoBehaviourSingleton<PlayFabManager>, ManagerInterface
{

    private const string TitleID = "YOUR_TITLE_ID";

    /// <summary>
    /// On success this reports true with a null message. Every failure path in this class reports
    /// false, the error text, zero coins and null lists. The lists hold display names and
    /// descriptions rather than item IDs, except unlocked items with no food entry, which keep
    /// their ID.
    /// </summary>
    public delegate void InventoryUpdateCallback(bool success, string errorMessage, uint coinsReward, List<string> unlockedItems, List<string> grantedItems);
    public delegate void TitleNewsCallback(List<TitleNewsItem> news);

    /// <summary>
    /// Built once from TitleID when the instance is created, the same value Awake assigns to
    /// PlayFabSettings.
    /// </summary>
    public String PlayFabURL = String.Format("{0}.playfabapi.com", TitleID);

    /// <summary>
    /// Each read builds a new dictionary holding only the string values, so edits to the returned
    /// copy never reach the cache; before login has filled userData, ToDictionary receives null and
    /// throws.
    /// </summary>
    public Dictionary<string, string> UserData { get { return userData.ToDictionary(pair => pair.Key, pair => pair.Value.Value); } }
    /// <summary>
    /// Same copy-on-read for statistics, mapping each name to its integer value; userStatisticsData
    /// stays null until the first statistics payload is processed.
    /// </summary>
    public Dictionary<string, int> UserStatisticsData { get { return userStatisticsData.ToDictionary(pair => pair.Key, pair => pair.Value.Value); } }

    public string PlayFabID { get; private set; }

    /// <summary>
    /// Set inside the callback of the inventory fetch that follows catalog loading, whatever that
    /// fetch's success flag was.
    /// </summary>
    private bool catalogDataReady;
    /// <summary>
    /// Set at the end of ProcessTitleData, so it stays false if a title data key is missing and the
    /// indexer throws before reaching it.
    /// </summary>
    private bool titleDataReady;
    /// <summary>
    /// Last known server version of userData; ProcessCloudScriptResult replaces the cache only when
    /// a script reports a strictly higher version, and OnSaveUserData compares against it to decide
    /// on a refetch.
    /// </summary>
    private uint userDataVersion;
    private uint userReadOnlyDataVersion;
    private Dictionary<string, UserDataRecord> userData;
    private Dictionary<string, UserDataRecord> userReadOnlyData;
    private Dictionary<string, StatisticValue> userStatisticsData;
    /// <summary>
    /// Initialised at construction with the local clock, so until the first save completes
    /// SecondsSinceLastSave counts from when this object was created.
    /// </summary>
    private DateTime lastSaveDate = DateTime.Now;

    /// <summary>
    /// These lists accumulate across lookups and are handed out by reference from
    /// LinkedGameCenterIDs and LinkedPlayGamesIDs, so holders of a returned list see later
    /// additions.
    /// </summary>
    private List<GameCenterPlayFabIdPair> linkedAccounts = new List<GameCenterPlayFabIdPair>();
    private List<GooglePlayFabIdPair> googleLinkedAccounts = new List<GooglePlayFabIdPair>();

    public int SecondsSinceLastSave
    {
        get
        {
            // The cast truncates toward zero: a save 90.7 seconds ago reads as 90.
            return (int)(DateTime.Now - lastSaveDate).TotalSeconds;
        }
    }

    public void Awake()
    {
        MonoBehaviourSingleton<GameEngine>.Instance.AddManager(this);

        // PlayFabClientAPI addresses its requests with PlayFabSettings.TitleId, so this must be
        // set before Login sends anything; API payload compression is turned off.
        PlayFabSettings.TitleId = PlayFabManager.TitleID;
        PlayFabSettings.CompressApiData = false;

        Crashlytics.SetDebugMode(false);
    }

    public void Initialize()
    {

    }

    public void PostInitialize()
    {
        // Runs onLevelUp for the level PlayerManager currently holds, with no callback, so any
        // granted items surface only through ProcessCloudScriptResult's inventory refresh.
        CheckGrantedLevelUpItems();
    }
    public bool Ready()
    {
        // A failed catalog request goes to OnCallbackError and leaves catalogDataReady false,
        // because that flag is set only inside the inventory callback in OnGetCatalogData.
        return this.catalogDataReady && this.titleDataReady;
    }

    public void Login()
    {
        // These flags make the login response carry what OnLogin reads: title data, both user data
        // sets with their versions, and statistics. Dropping one leaves the matching Process call
        // with nothing to work on.
        var infoRequestParameters = new GetPlayerCombinedInfoRequestParams
        {
            GetUserAccountInfo = true,
            GetUserData = true,
            GetUserReadOnlyData = true,
            GetTitleData = true,
            GetPlayerStatistics = true,
        };

        // The device identifier is attached to crash reports before the login request goes out, so
        // a crash during login can still be traced to a device.
        Crashlytics.SetKeyValue("DeviceUUID", SystemInfo.deviceUniqueIdentifier);

        if (PlayerPrefs.HasKey("LinkedAccount"))
        {
        }
        else
        {
            // The device's unique identifier serves as the custom ID. CreateAccount lets the first
            // login from a new device create the account instead of failing with AccountNotFound.
            var request = new LoginWithCustomIDRequest
            {
                TitleId = PlayFabManager.TitleID,
                CreateAccount = true,
                CustomId = SystemInfo.deviceUniqueIdentifier,
                InfoRequestParameters = infoRequestParameters
            };

            // The "DeviceId" string is passed as custom data and comes back as
            // LoginResult.CustomData, which OnLogin reports to analytics as the login method.
            PlayFabClientAPI.LoginWithCustomID(request, OnLogin, OnLoginError, "DeviceId");
        }
    }

    private void OnLogin(LoginResult result)
    {
        this.PlayFabID = result.PlayFabId;
        Crashlytics.SetUserIdentifier(this.PlayFabID);
        // Crash reports are keyed to the PlayFab account from here on, and analytics records a
        // successful login tagged with the custom data sent in Login.
        MonoBehaviourSingleton<AnalyticsManager>.Instance.TrackLogin(result.CustomData.ToString(), true);

        // Title data is processed first because it feeds VersionManager and
        // SettingsGlobalsManager, which the version check and revision lookup below read. User
        // data, read-only data and statistics then fill this manager's caches.
        this.ProcessTitleData(result.InfoResultPayload.TitleData);
        this.ProcessUserData(result.InfoResultPayload.UserDataVersion, result.InfoResultPayload.UserData);
        this.ProcessReadOnlyUserData(result.InfoResultPayload.UserReadOnlyDataVersion, result.InfoResultPayload.UserReadOnlyData);
        this.ProcessPlayerStatisticsData(result.InfoResultPayload.PlayerStatistics);

        // An outdated client only gets an alert naming the required version. Its dismiss action is
        // empty, so nothing here runs a cloud script or changes the game state.
        if (!MonoBehaviourSingleton<VersionManager>.Instance.IsCurrent)
        {
            SettingsGlobalsDataModel settings = MonoBehaviourSingleton<SettingsGlobalsManager>.Instance.GetGameSettings();
            var requiredVersion = settings.GetProperty<string>("1.0", "RequiredVersion");

            MonoBehaviourSingleton<GUIManager>.Instance.ShowAlert(false, String.Format(MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$requiredversion.error.text"), requiredVersion),
                MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$error.update.text"), () =>
                {
                });
        }
        else
        {
            // Every cloud script call in this class pins a specific revision taken from the
            // version data of the running bundle, so each build runs the script revision recorded
            // for it.
            int cloudScriptRevision = MonoBehaviourSingleton<VersionManager>.Instance.GetData(CurrentBundleVersion.version).CloudScript;

            // An account with no read-only data counts as brand new. PlayerPrefs are wiped,
            // including any LinkedAccount key, and UserDataManager is told to start fresh before
            // onAccountCreation runs.
            if (this.userReadOnlyData.Count <= 0)
            {
                PlayerPrefs.DeleteAll();
                MonoBehaviourSingleton<UserDataManager>.Instance.SetNewAccount();

                DebugLog.Info("[PlayFabManager] created new account {0}", result.PlayFabId);


                // when a new account is made, run extra init logic
                var request = new ExecuteCloudScriptRequest
                {
                    FunctionName = "onAccountCreation",
                    FunctionParameter = new
                    {
                        CreationDate = DateTime.UtcNow.ToString(),
                        DeviceName = SystemInfo.deviceName,
                        DeviceModel = SystemInfo.deviceModel,
                        DeviceType = SystemInfo.deviceType.ToString()
                    },
                    GeneratePlayStreamEvent = true,
                    RevisionSelection = CloudScriptRevisionOption.Specific,
                    SpecificRevision = cloudScriptRevision
                };

                // Success goes to OnCreateNewAccountScript without a look at result.Error, while a
                // failed request goes to the shared OnCallbackError.
                PlayFabClientAPI.ExecuteCloudScript(request, OnCreateNewAccountScript, OnCallbackError);
            }
            else
            {
                DebugLog.Info("[PlayFabManager] logged in with PlayFabID: {0}", this.PlayFabID);

                // Because it's not a new account, there's a possibility we're going to need to migrate data
                var request = new ExecuteCloudScriptRequest
                {
                    FunctionName = "onMigrateData",
                    GeneratePlayStreamEvent = true,
                    RevisionSelection = CloudScriptRevisionOption.Specific,
                    SpecificRevision = cloudScriptRevision
                };

                // ExecuteCloudScript reports script exceptions inside an otherwise successful
                // response. That is why migrationResult.Error is checked here as well as in the
                // separate request-error handler.
                PlayFabClientAPI.ExecuteCloudScript(request,
                    (ExecuteCloudScriptResult migrationResult) =>
                    {
                        DebugLog.Info("[PlayFabManager] Finished Running migration script: {0}", PrintLog(migrationResult.Logs));

                        if (migrationResult.Error == null)
                        {
                            // No callback is passed, so the init state starts as soon as this
                            // returns, even if ProcessCloudScriptResult has started an inventory
                            // fetch that is still in flight.
                            this.ProcessCloudScriptResult(migrationResult.FunctionResult, null, true);
                            MonoBehaviourSingleton<GameStateManager>.Instance.ChangeGameState(new GameStateInit());
                        }
                        else
                        {
                            string errorMessage = String.Format(MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$migration.error.text"),
                            migrationResult.Error.Message, this.PlayFabID);
                            // Both migration failure paths show the same localized message with
                            // the error text and PlayFabID, and closing the alert quits the
                            // application instead of continuing.
                            MonoBehaviourSingleton<GUIManager>.Instance.ShowAlert(false, errorMessage, null, () =>
                            {
                                Application.Quit();
                            });
                        }
                    },
                    (PlayFabError error) =>
                    {
                        string errorMessage = String.Format(MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$migration.error.text"),
                            error.ErrorMessage, this.PlayFabID);
                        MonoBehaviourSingleton<GUIManager>.Instance.ShowAlert(false, errorMessage, null, () =>
                        {
                            Application.Quit();
                        });
                    });
            }
        }
    }

    private void OnLoginError(PlayFabError error)
    {
        // Every branch of the switch replaces this default, so it is never shown as it stands.
        string message = MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$transaction.error.text");
        switch (error.Error)
        {
            case PlayFabErrorCode.ServiceUnavailable:
                message = MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$serverunavailable.error.text");
                break;
            // These codes show the banned-account message and report a failed login to analytics,
            // tagged LinkedAccount or CustomId. If no login has succeeded yet, PlayFabID is null
            // and String.Format renders it as an empty string.
            case PlayFabErrorCode.AccountNotFound:
            case PlayFabErrorCode.AccountBanned:
            case PlayFabErrorCode.InvalidUsernameOrPassword:
            case PlayFabErrorCode.AccountNotLinked:
            case PlayFabErrorCode.TradeInventoryItemIsConsumed:
                message = string.Format(MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$accounts.banned.text"), this.PlayFabID);
                MonoBehaviourSingleton<AnalyticsManager>.Instance.TrackLogin(PlayerPrefs.HasKey("LinkedAccount") ? "LinkedAccount" : "CustomId", false, error.ErrorMessage);
                break;
            default:
                message = string.Format(MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$transaction.error.text"));
                break;
        }

        // The retry button calls Login again from scratch, so every retry builds a new request and
        // can land here again.
        MonoBehaviourSingleton<GUIManager>.Instance.ShowError(false, message,
                    MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$error.title.text"),
                    MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$error.retry.text"), () =>
                    {
                        this.Login();
                    });

        // AppendLine puts the details header directly after the summary text, then each field's
        // messages one per line; for details {"Price": ["too low"]} the log gains the header and
        // "too low".
        StringBuilder builder = new StringBuilder(String.Format("[PlayFabManager] got error: {0} - Message: {1}", error.Error, error.ErrorMessage));
        if (error.ErrorDetails != null)
        {
            builder.AppendLine("[PlayFabManager] Error Details:");
            foreach (string e in error.ErrorDetails.Keys)
            {
                builder.AppendLine(PlayFabManager.PrintErrorList(error.ErrorDetails[e]));
            }
        }

        DebugLog.Error(builder.ToString());
    }

    /// <summary>
    /// Runs for a newly created account. The script's logs are written out, signup is tracked, and
    /// the game moves to the init state without checking result.Error.
    /// </summary>
    private void OnCreateNewAccountScript(ExecuteCloudScriptResult result)
    {
        DebugLog.Info("[PlayFabManager] awarded new account items {0}.", PrintLog(result.Logs));

        MonoBehaviourSingleton<AnalyticsManager>.Instance.TrackSignup();

        MonoBehaviourSingleton<GameStateManager>.Instance.ChangeGameState(new GameStateInit());
    }

    /// <summary>
    /// The catalog version comes from VersionManager for the running bundle, so this needs the
    /// Versions title data that login processes.
    /// </summary>
    public void FetchItemCatalog()
    {
        string catalog = MonoBehaviourSingleton<VersionManager>.Instance.GetData(CurrentBundleVersion.version).Catalog;

        DebugLog.Info("[PlayFabManager] Catalog {0} Fetch Starting", catalog);
        var request = new GetCatalogItemsRequest { CatalogVersion = catalog };
        PlayFabClientAPI.GetCatalogItems(request, OnGetCatalogData, OnCallbackError);
    }

    private void OnGetCatalogData(GetCatalogItemsResult result)
    {
        DebugLog.Info("[PlayFabManager] Got {0} catalog items", result.Catalog.Count);

        // Sorting by ItemClass, ignoring case, groups each class's items together; order within a
        // class is not guaranteed because List.Sort is unstable.
        result.Catalog.Sort((a, b) =>
        {
            return string.Compare(a.ItemClass, b.ItemClass, StringComparison.InvariantCultureIgnoreCase);
        });

        var props = new Dictionary<string, PropDataModel>();

        for (int i = 0; i < result.Catalog.Count; ++i)
        {
            CatalogItem item = result.Catalog[i];
            // This match is exact and case-sensitive, unlike the sort, and classes not listed are
            // skipped. Props are collected rather than forwarded one by one, and a repeated prop
            // ItemId makes Dictionary.Add throw.
            switch (item.ItemClass)
            {
                case "ActivityDataModel":
                    MonoBehaviourSingleton<ActivityManager>.Instance.AddCatalogItem(item);
                    break;

                case "CoinsDataModel":
                    MonoBehaviourSingleton<CoinsItemsManager>.Instance.AddCatalogItem(item);
                    break;

                case "FoodItemDataModel":
                    MonoBehaviourSingleton<FoodItemsManager>.Instance.AddCatalogItem(item);
                    break;

                case "PowerupDataModel":
                    MonoBehaviourSingleton<PowerupItemsManager>.Instance.AddCatalogItem(item);
                    break;


                case "PropDataModel":
                    props.Add(item.ItemId, new PropDataModel(item));
                    break;

                case "SpecialPackDataModel":
                    MonoBehaviourSingleton<SpecialPackItemsManager>.Instance.AddCatalogItem(item);
                    break;

                case "WardrobeDataModel":
                    MonoBehaviourSingleton<WardrobeItemsManager>.Instance.AddCatalogItem(item);
                    break;
            }
        }

        // ActivityManager receives the whole prop set in one call, after every catalog item has
        // been dispatched.
        MonoBehaviourSingleton<ActivityManager>.Instance.AddPropItems(props);

        // catalogDataReady is set in this callback whatever its success flag, so Ready can turn
        // true even when the inventory fetch failed.
        this.FetchUserInventory((success, errorMessage, coinsReward, unlockedItems, grantedItems) =>
        {
            this.catalogDataReady = true;
        });
    }

    /// <summary>
    /// All twelve keys must be present in the title data. A missing one throws
    /// KeyNotFoundException, which stops the remaining managers from being fed and leaves
    /// titleDataReady false.
    /// </summary>
    private void ProcessTitleData(Dictionary<string, string> data)
    {
        MonoBehaviourSingleton<AchievementManager>.Instance.SetData(data["Achievements"]);
        MonoBehaviourSingleton<AdsManager>.Instance.SetData(data["Ads"]);
        MonoBehaviourSingleton<ChallengeManager>.Instance.SetData(data["Challenges"]);
        MonoBehaviourSingleton<GameEngine>.Instance.SetDefaultCameraSettings(data["DefaultCameraSettings"]);
        MonoBehaviourSingleton<IncentivesManager>.Instance.SetData(data["Incentives"]);
        MonoBehaviourSingleton<PlayerManager>.Instance.SetData(data["PlayerLevels"]);
        MonoBehaviourSingleton<SettingsGlobalsManager>.Instance.SetData(data["SettingsGlobal"]);
        MonoBehaviourSingleton<SpecialAnimationManager>.Instance.SetData(data["SpecialAnimations"]);
        MonoBehaviourSingleton<StatsManager>.Instance.SetData(data["Stats"]);
        MonoBehaviourSingleton<TipManager>.Instance.SetData(data["Tips"]);
        MonoBehaviourSingleton<TutorialManager>.Instance.SetData(data["Tutorials"]);
        MonoBehaviourSingleton<VersionManager>.Instance.SetData(data["Versions"]);

        this.titleDataReady = true;
    }

    private void OnGetUserData(GetUserDataResult result)
    {
        ProcessUserData(result.DataVersion, result.Data);
    }

    /// <summary>
    /// Replaces the cache wholesale, keeping a reference to the dictionary passed in, and records
    /// its version for later comparisons.
    /// </summary>
    private void ProcessUserData(uint dataVersion, Dictionary<string, UserDataRecord> data)
    {
        this.userDataVersion = dataVersion;
        this.userData = data;
    }

    private void OnGetReadOnlyUserData(GetUserDataResult result)
    {
        ProcessReadOnlyUserData(result.DataVersion, result.Data);
    }

    private void ProcessReadOnlyUserData(uint dataVersion, Dictionary<string, UserDataRecord> data)
    {
        this.userReadOnlyDataVersion = dataVersion;
        this.userReadOnlyData = data;
    }

    private void OnGetPlayerStatistics(GetPlayerStatisticsResult result)
    {
        ProcessPlayerStatisticsData(result.Statistics);
    }

    /// <summary>
    /// Merges by name: new statistics are added, existing ones replaced, and any statistic absent
    /// from data keeps its old cached value. A cache of {Steps:5} with data [Steps:7, Yoga:1]
    /// becomes {Steps:7, Yoga:1}.
    /// </summary>
    private void ProcessPlayerStatisticsData(List<StatisticValue> data)
    {
        if (this.userStatisticsData == null)
        {
            this.userStatisticsData = new Dictionary<string, StatisticValue>();
        }

        foreach (StatisticValue stat in data)
        {
            if (!this.userStatisticsData.ContainsKey(stat.StatisticName))
            {
                this.userStatisticsData.Add(stat.StatisticName, stat);
            }
            else
            {
                this.userStatisticsData[stat.StatisticName] = stat;
            }

        }
    }

    /// <summary>
    /// The extra parameters are not part of the request; they pass through to the callback so a
    /// caller such as ProcessCloudScriptResult can report rewards once the inventory is current. On
    /// failure they are dropped and the callback gets zero and nulls.
    /// </summary>
    public void FetchUserInventory(InventoryUpdateCallback callback = null, uint coinsReward = 0, List<string> unlockedItems = null, List<string> grantedItems = null)
    {
        var request = new GetUserInventoryRequest();

        PlayFabClientAPI.GetUserInventory(request, (result) =>
        {
            // Items are set before currencies, and the callback fires only after both managers are
            // updated.
            MonoBehaviourSingleton<InventoryManager>.Instance.SetInventory(result.Inventory);
            MonoBehaviourSingleton<InventoryManager>.Instance.SetVirtualCurrencies(result.VirtualCurrency);

            if (callback != null)
            {
                callback(true, null, coinsReward, unlockedItems, grantedItems);
            }
        },
        (error) =>
        {
            string errorMessage = string.Format("[PlayFabManager] error fetching inventory {0} - {1}", error.Error, error.ErrorMessage);
            DebugLog.Error(errorMessage);

            if (callback != null)
            {
                callback(false, error.ErrorMessage, 0, null, null);
            }
        });
    }

    /// <summary>
    /// The callback gets the news list only on success; a failure goes to OnCallbackError and the
    /// callback is not invoked.
    /// </summary>
    public void GetTitleNews(TitleNewsCallback callback)
    {
        var request = new GetTitleNewsRequest();

        PlayFabClientAPI.GetTitleNews(request, result =>
        {
            callback(result.News);
        }
        , OnCallbackError);
    }

    /// <summary>
    /// Shared failure handler for most requests here. It picks a localized message by error code
    /// and shows it unless the message stays empty. It always logs the error along with any
    /// per-field details.
    /// </summary>
    public void OnCallbackError(PlayFabError error)
    {
        String message = string.Empty;
        switch (error.Error)
        {
            case PlayFabErrorCode.ServiceUnavailable:
                message = MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$serverunavailable.error.text");
                break;
            case PlayFabErrorCode.AccountNotFound:
            case PlayFabErrorCode.AccountBanned:
                message = String.Format(MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$accounts.banned.text"), PlayFabID);
                MonoBehaviourSingleton<AnalyticsManager>.Instance.TrackLogin(PlayerPrefs.HasKey("LinkedAccount") ? "LinkedAccount" : "CustomId", false, error.ErrorMessage);
                break;
            case PlayFabErrorCode.InvalidReceipt:
            case PlayFabErrorCode.ReceiptAlreadyUsed:
            case PlayFabErrorCode.ReceiptCancelled:
            case PlayFabErrorCode.InvalidVirtualCurrency:
            case PlayFabErrorCode.WrongVirtualCurrency:
            case PlayFabErrorCode.WrongPrice:
            case PlayFabErrorCode.NotAuthorizedByTitle:
            case PlayFabErrorCode.NoPartnerEnabled:
            case PlayFabErrorCode.InvalidPartnerResponse:
            case PlayFabErrorCode.InvalidPurchaseTransactionStatus:
                message = String.Format(MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$transaction.error.text"), error.ErrorMessage);
                break;
            // These two codes show no dialog because the message stays empty; instead the
            // inventory is fetched again without a callback, so InventoryManager resyncs with the
            // server.
            case PlayFabErrorCode.InsufficientFunds:
            case PlayFabErrorCode.TradeInventoryItemIsAssignedToCharacter:
                // something bad happened so we just refetch the user inventory.
                DebugLog.Error(string.Format("[PlayFabManager] We shouldn't be here. This should be handled by UI. Re-Fetching User Inventory. {0} - {1}", error.Error, error.ErrorMessage));
                FetchUserInventory();
                break;
            default:
                message = string.Format(MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$transaction.error.text"), error.ErrorMessage);
                break;
        }

        if (!String.IsNullOrEmpty(message))
        {
            MonoBehaviourSingleton<GUIManager>.Instance.ShowError(false, message);
        }

        StringBuilder builder = new StringBuilder(String.Format("[PlayFabManager] got error: {0} - Message: {1}", error.Error, error.ErrorMessage));
        if (error.ErrorDetails != null)
        {
            builder.AppendLine("[PlayFabManager] Error Details:");
            foreach (string e in error.ErrorDetails.Keys)
            {
                builder.AppendLine(PlayFabManager.PrintErrorList(error.ErrorDetails[e]));
            }
        }

        DebugLog.Error(builder.ToString());
    }

    /// <summary>
    /// Returns one line per message, or an empty string for an empty list.
    /// </summary>
    public static string PrintErrorList(List<string> errors)
    {
        StringBuilder builder = new StringBuilder();
        foreach (string e in errors)
        {
            builder.AppendLine(e);
        }

        return builder.ToString();
    }

    /// <summary>
    /// Formats each cloud script log as "Level: Message" and adds a tab-indented Data line when
    /// data is present; an Info log with message "granted" and no data yields "Info: granted".
    /// </summary>
    public static string PrintLog(List<LogStatement> logs)
    {
        StringBuilder builder = new StringBuilder();
        foreach (LogStatement e in logs)
        {
            builder.AppendLine(string.Format("{0}: {1}", e.Level, e.Message));
            if (e.Data != null)
            {
                builder.AppendLine(string.Format("\tData->{0}", e.Data.ToString()));
            }
        }

        return builder.ToString();
    }

    /// <summary>
    /// Sends only keys whose value differs from the cache or is missing from it, in batches of at
    /// most ten keys per UpdateUserData call. Nothing is sent before login or while the cache is
    /// null. With 23 changed keys, three requests go out holding 10, 10 and 3 keys.
    /// </summary>
    public void SaveUserData(Dictionary<string, string> newData)
    {
        if (!PlayFabClientAPI.IsClientLoggedIn())
        {
            return;
        }

        if (this.userData != null)
        {
            Dictionary<string, string> chunk = new Dictionary<string, string>();

            foreach (string k in newData.Keys)
            {
                string v = newData[k];

                if (this.userData.ContainsKey(k))
                {
                    UserDataRecord current = this.userData[k];
                    // An unchanged value is skipped, so repeated calls with the same data send
                    // nothing.
                    if (!current.Value.Equals(v))
                    {
                        chunk.Add(k, v);
                    }
                }
                else
                {
                    chunk.Add(k, v);
                }

                if (chunk.Count == 10)
                {
                    var userDataRequest = new UpdateUserDataRequest { Data = chunk };
                    // DateTime.Now travels as custom data, so OnSaveUserData records when this
                    // batch was sent rather than when its response arrived.
                    PlayFabClientAPI.UpdateUserData(userDataRequest, OnSaveUserData, OnCallbackError, DateTime.Now);
                    chunk.Clear();
                }
            }

            if (chunk.Count > 0)
            {
                var userDataRequest = new UpdateUserDataRequest { Data = chunk };
                PlayFabClientAPI.UpdateUserData(userDataRequest, OnSaveUserData, OnCallbackError, DateTime.Now);
            }
        }
    }

    /// <summary>
    /// newData is never written into the cache directly. When the returned version differs from the
    /// cached one, user data and read-only data are both fetched again, and their handlers replace
    /// the caches and versions.
    /// </summary>
    private void OnSaveUserData(UpdateUserDataResult result)
    {
        // lastSaveDate ends up holding the send time of whichever save response arrived last.
        this.lastSaveDate = (DateTime)result.CustomData;

        // Make sure we update internal dataset to truly reflect changes.
        if (result.DataVersion != this.userDataVersion)
        {
            var request = new GetUserDataRequest();
            PlayFabClientAPI.GetUserData(request, OnGetUserData, OnCallbackError);
            PlayFabClientAPI.GetUserReadOnlyData(request, OnGetReadOnlyUserData, OnCallbackError);
        }

        DebugLog.Info("[PlayFabManager] saved UserData to version {0}", result.DataVersion);
    }

    /// <summary>
    /// Returns false before login has filled the read-only cache.
    /// </summary>
    public bool HasReadOnlyData(string key)
    {
        return (this.userReadOnlyData != null && this.userReadOnlyData.ContainsKey(key));
    }

    public T GetReadOnlyData<T>(string key)
    {
        return this.GetReadOnlyData<T>(key, default(T));
    }

    /// <summary>
    /// The stored string goes through Convert.ChangeType, so GetReadOnlyData&lt;int&gt;("Level") on
    /// "12" yields 12, and a string that cannot convert throws instead of falling back. The
    /// fallback is returned only when the cache is null or lacks the key.
    /// </summary>
    public T GetReadOnlyData<T>(string key, T value)
    {
        if (this.userReadOnlyData != null && this.userReadOnlyData.ContainsKey(key))
        {
            return (T)Convert.ChangeType(this.userReadOnlyData[key].Value, typeof(T));
        }

        return value;
    }

    /// <summary>
    /// Collects changed or new statistics into one update and skips unchanged values. Nothing is
    /// sent before login or before any statistics were cached. For cache {Steps:5} and input
    /// {Steps:5, Yoga:2}, only Yoga goes out.
    /// </summary>
    public void SaveStatistics(Dictionary<string, int> newStatistics)
    {
        if (!PlayFabClientAPI.IsClientLoggedIn())
        {
            return;
        }

        if (this.userStatisticsData != null)
        {
            var updates = new List<StatisticUpdate>();

            foreach (string k in newStatistics.Keys)
            {
                int v = newStatistics[k];

                if (this.userStatisticsData.ContainsKey(k))
                {
                    StatisticValue statisticValue = this.userStatisticsData[k];
                    if (!statisticValue.Value.Equals(v))
                    {
                        updates.Add(new StatisticUpdate { StatisticName = k, Value = v });
                    }
                }
                else
                {
                    updates.Add(new StatisticUpdate { StatisticName = k, Value = v });
                }
            }

            if (updates.Count > 0)
            {
                var request = new UpdatePlayerStatisticsRequest { Statistics = updates };
                PlayFabClientAPI.UpdatePlayerStatistics(request, OnSaveStatistics, OnCallbackError, DateTime.Now);
            }
        }
    }

    /// <summary>
    /// After each statistics save the full list is fetched again and merged through
    /// OnGetPlayerStatistics, so the cache follows the server.
    /// </summary>
    private void OnSaveStatistics(UpdatePlayerStatisticsResult result)
    {
        this.lastSaveDate = (DateTime)result.CustomData;

        var request = new GetPlayerStatisticsRequest();
        PlayFabClientAPI.GetPlayerStatistics(request, OnGetPlayerStatistics, OnCallbackError);

        DebugLog.Info("[PlayFabManager] updated PlayerStatistics");
    }

    private bool HasStatistic(string stat)
    {
        return (this.userStatisticsData != null && this.userStatisticsData.ContainsKey(stat));
    }

    /// <summary>
    /// Item IDs, coins and the purchased flag go to onUnlockItems. The script's result flows
    /// through ProcessCloudScriptResult, which may fetch inventory before calling back.
    /// </summary>
    public void UnlockItems(string[] itemIds, uint coins, bool purchased, InventoryUpdateCallback callback = null)
    {
        var request = new ExecuteCloudScriptRequest
        {
            FunctionName = "onUnlockItems",
            FunctionParameter = new
            {
                Items = itemIds,
                Coins = coins,
                Purchased = purchased
            },
            GeneratePlayStreamEvent = true,
            RevisionSelection = CloudScriptRevisionOption.Specific,
            SpecificRevision = MonoBehaviourSingleton<VersionManager>.Instance.GetData(CurrentBundleVersion.version).CloudScript
        };

        PlayFabClientAPI.ExecuteCloudScript(request, (result) =>
        {
            DebugLog.Info("[PlayFabManager] unlocked {0}", PrintLog(result.Logs));
            ProcessCloudScriptResult(result.FunctionResult, callback);
        },
        (error) =>
        {
            string errorMessage = string.Format("[PlayFabManager] error unlocking {0} - {1}", error.Error, error.ErrorMessage);
            DebugLog.Error(errorMessage);

            if (callback != null)
            {
                callback(false, error.ErrorMessage, 0, null, null);
            }
        });
    }

    /// <summary>
    /// Buys one item with the "CO" virtual currency at the given price. On success the whole
    /// inventory is fetched again, and the callback receives true with zero coins and null lists,
    /// since FetchUserInventory's defaults pass through.
    /// </summary>
    public void PurchaseItem(string itemId, int price, InventoryUpdateCallback callback = null)
    {
        var request = new PurchaseItemRequest { ItemId = itemId, VirtualCurrency = "CO", Price = price };

        PlayFabClientAPI.PurchaseItem(request,
        (result) =>
        {
            DebugLog.Info("[PlayFabManager] Purchased Items {0}", result.Items.Count);
            this.FetchUserInventory(callback);
        },
        (error) =>
        {
            if (callback != null)
            {
                callback(false, error.ErrorMessage, 0, null, null);
            }

            string errorMessage = string.Format("[PlayFabManager] error purchasing items {0} - {1}", error.Error, error.ErrorMessage);
            DebugLog.Error(errorMessage);
        });
    }

    /// <summary>
    /// The caller's callback is wrapped so it always reports success with whatever coins and items
    /// ProcessCloudScriptResult gathered. fetchInventory is true, so granted items trigger an
    /// inventory refresh first.
    /// </summary>
    public void PurchaseDiscountedItems(string[] itemIds, string reason, InventoryUpdateCallback callback = null)
    {
        var request = new ExecuteCloudScriptRequest
        {
            FunctionName = "onPurchaseDiscountedItems",
            FunctionParameter = new
            {
                ItemIds = itemIds,
                BundleVersion = CurrentBundleVersion.version,
                Reason = reason
            },
            GeneratePlayStreamEvent = true,
            RevisionSelection = CloudScriptRevisionOption.Specific,
            SpecificRevision = MonoBehaviourSingleton<VersionManager>.Instance.GetData(CurrentBundleVersion.version).CloudScript
        };

        PlayFabClientAPI.ExecuteCloudScript(request,
        (result) =>
        {
            DebugLog.Info("[PlayFabManager] discount purchase {0}", PrintLog(result.Logs));
            this.ProcessCloudScriptResult(result.FunctionResult, (success, errorMessage, coinsReward, unlockedItems, grantedItems) =>
            {
                if (callback != null)
                {
                    callback(true, null, coinsReward, unlockedItems, grantedItems);
                }
            }, true);
        },
        (error) =>
        {
            if (callback != null)
            {
                callback(false, error.ErrorMessage, 0, null, null);
            }

            string errorMessage = string.Format("[PlayFabManager] error purchasing discounted item {0} - {1}", error.Error, error.ErrorMessage);
            DebugLog.Error(errorMessage);
        });
    }

    /// <summary>
    /// Same flow as PurchaseDiscountedItems but through onRestorePurchases, sending the item IDs
    /// and bundle version with no reason.
    /// </summary>
    public void RestorePurchasedItems(string[] itemIds, InventoryUpdateCallback callback = null)
    {
        var request = new ExecuteCloudScriptRequest
        {
            FunctionName = "onRestorePurchases",
            FunctionParameter = new
            {
                ItemIds = itemIds,
                BundleVersion = CurrentBundleVersion.version,
            },
            GeneratePlayStreamEvent = true,
            RevisionSelection = CloudScriptRevisionOption.Specific,
            SpecificRevision = MonoBehaviourSingleton<VersionManager>.Instance.GetData(CurrentBundleVersion.version).CloudScript
        };

        PlayFabClientAPI.ExecuteCloudScript(request,
        (result) =>
        {
            DebugLog.Info("[PlayFabManager] discount purchase {0}", PrintLog(result.Logs));
            this.ProcessCloudScriptResult(result.FunctionResult, (success, errorMessage, coinsReward, unlockedItems, grantedItems) =>
            {
                if (callback != null)
                {
                    callback(true, null, coinsReward, unlockedItems, grantedItems);
                }
            }, true);
        },
        (error) =>
        {
            if (callback != null)
            {
                callback(false, error.ErrorMessage, 0, null, null);
            }

            string errorMessage = string.Format("[PlayFabManager] error purchasing discounted item {0} - {1}", error.Error, error.ErrorMessage);
            DebugLog.Error(errorMessage);
        });
    }

    /// <summary>
    /// First of three chained steps: start an order, pay with the first payment option offered,
    /// then confirm. A failure at any step ends the chain with a false callback, and First() throws
    /// if no payment option comes back.
    /// </summary>
    public void StartPurchase(List<ItemPurchaseRequest> items, InventoryUpdateCallback callback = null)
    {
        var request = new StartPurchaseRequest
        {
            Items = items
        };

        PlayFabClientAPI.StartPurchase(request,
        (result) =>
        {
            PaymentOption selectedPayment = result.PaymentOptions.First();
            this.PayForPurchase(result.OrderId, selectedPayment, callback);

            // This log is written once PayForPurchase has been sent, before it completes.
            DebugLog.Info("[PlayFabManager] Purchased Items {0}", result.Contents.Count);
        },
        (error) =>
        {
            if (callback != null)
            {
                callback(false, error.ErrorMessage, 0, null, null);
            }

            string errorMessage = string.Format("[PlayFabManager] StartPurchase error {0} - {1}", error.Error, error.ErrorMessage);
            DebugLog.Error(errorMessage);
        });
    }

    private void PayForPurchase(string orderId, PaymentOption payment, InventoryUpdateCallback callback = null)
    {
        var request = new PayForPurchaseRequest
        {
            OrderId = orderId,
            Currency = payment.Currency,
            ProviderName = payment.ProviderName
        };

        PlayFabClientAPI.PayForPurchase(request,
        (result) =>
        {
            // Only a transaction still in Init status goes on to ConfirmPurchase. Any other status
            // ends the purchase, and its name becomes the callback's error message.
            if (result.Status == TransactionStatus.Init)
            {
                this.ConfirmPurchase(result.OrderId, callback);
            }
            else
            {
                if (callback != null)
                {
                    callback(false, result.Status.ToString(), 0, null, null);
                }

                string errorMessage = string.Format("[PlayFabManager] PayForPurchase error {0}", result.Status);
                DebugLog.Error(errorMessage);
            }
        },
        (error) =>
        {
            if (callback != null)
            {
                callback(false, error.ErrorMessage, 0, null, null);
            }

            string errorMessage = string.Format("[PlayFabManager] PayForPurchase error {0} - {1}", error.Error, error.ErrorMessage);
            DebugLog.Error(errorMessage);
        }
        );
    }

    private void ConfirmPurchase(string orderId, InventoryUpdateCallback callback = null)
    {
        var request = new ConfirmPurchaseRequest
        {
            OrderId = orderId,
        };

        // A confirmed order is followed by a full inventory refetch, and that fetch is what
        // reaches the callback.
        PlayFabClientAPI.ConfirmPurchase(request,
        (result) =>
        {
            DebugLog.Info("[PlayFabManager] confirm purchase {0}", result.OrderId);
            this.FetchUserInventory(callback);
        },
        (error) =>
        {
            if (callback != null)
            {
                callback(false, error.ErrorMessage, 0, null, null);
            }

            string errorMessage = string.Format("[PlayFabManager] ConfirmPurchase error {0} - {1}", error.Error, error.ErrorMessage);
            DebugLog.Error(errorMessage);
        }
        );
    }

    public void CheckGrantedLevelUpItems()
    {
        // Goes through the singleton instance with no callback, so level-up results are only
        // logged and applied.
        MonoBehaviourSingleton<PlayFabManager>.Instance.LevelUp(MonoBehaviourSingleton<PlayerManager>.Instance.Level);
    }

    /// <summary>
    /// Sends the level and bundle version to onLevelUp. Rewards come back through
    /// ProcessCloudScriptResult with fetchInventory true, so granted items refresh the inventory
    /// before the callback runs.
    /// </summary>
    public void LevelUp(uint nextPlayerLevel, InventoryUpdateCallback callback = null)
    {
        var request = new ExecuteCloudScriptRequest
        {
            FunctionName = "onLevelUp",
            FunctionParameter = new
            {
                BundleVersion = CurrentBundleVersion.version,
                Level = nextPlayerLevel
            },
            GeneratePlayStreamEvent = true,
            RevisionSelection = CloudScriptRevisionOption.Specific,
            SpecificRevision = MonoBehaviourSingleton<VersionManager>.Instance.GetData(CurrentBundleVersion.version).CloudScript
        };

        PlayFabClientAPI.ExecuteCloudScript(request,
        (result) =>
        {
            // Script errors arrive in result.Error on an otherwise successful response, so both
            // that case and a failed request end in a false callback.
            if (result.Error == null)
            {
                DebugLog.Info("[PlayFabManager] Level Up Rewards {0}", PrintLog(result.Logs));
                this.ProcessCloudScriptResult(result.FunctionResult, callback, true);
            }
            else
            {
                if (callback != null)
                {
                    callback(false, result.Error.Message, 0, null, null);
                }

                string errorMessage = string.Format("[PlayFabManager] error awarding Level Up Rewards {0} - {1}", result.Error, result.Error.Message);
                DebugLog.Error(errorMessage);
            }
        },
        (error) =>
        {
            if (callback != null)
            {
                callback(false, error.ErrorMessage, 0, null, null);
            }

            string errorMessage = string.Format("[PlayFabManager] error awarding Level Up Rewards {0} - {1}", error.Error, error.ErrorMessage);
            DebugLog.Error(errorMessage);
        });
    }

    /// <summary>
    /// No callback is taken, and both kinds of failure are only logged, never shown to the player.
    /// </summary>
    public void FinishYogaSession()
    {
        var request = new ExecuteCloudScriptRequest
        {
            FunctionName = "onSetLastYogaSessionDate",
            FunctionParameter = new
            {
                BundleVersion = CurrentBundleVersion.version,
            },
            GeneratePlayStreamEvent = true,
            RevisionSelection = CloudScriptRevisionOption.Specific,
            SpecificRevision = MonoBehaviourSingleton<VersionManager>.Instance.GetData(CurrentBundleVersion.version).CloudScript
        };

        PlayFabClientAPI.ExecuteCloudScript(request,
       (result) =>
       {
           if (result.Error == null)
           {
               DebugLog.Info("[PlayFabManager] Finish Yoga Session {0}", PrintLog(result.Logs));
               this.ProcessCloudScriptResult(result.FunctionResult, null, true);
           }
           else
           {
               string errorMessage = string.Format("[PlayFabManager] error setting Finish Yoga Session {0} - {1}", result.Error, result.Error.Message);
               DebugLog.Error(errorMessage);
           }
       },
        (error) =>
        {
            string errorMessage = string.Format("[PlayFabManager] error setting Finish Yoga Session {0} - {1}", error.Error, error.ErrorMessage);
            DebugLog.Error(errorMessage);
        });
    }

    /// <summary>
    /// Reads the script's JSON result and applies each part it contains: currency balances, newer
    /// user or read-only data, a statistics refresh, a coin reward, and unlocked or granted items
    /// turned into display text. The callback runs once, either straight away or after an inventory
    /// fetch when items were granted and fetchInventory is true. A result that is not a JsonObject,
    /// null included, skips all of this and reports success with zero coins and empty lists.
    /// </summary>
    public void ProcessCloudScriptResult(object result, InventoryUpdateCallback callback = null, bool fetchInventory = true)
    {
        //{
        //   "FunctionResult": {
        //       "UserData": {
        //           "DataVersion": 29
        //       },
        //       "ReadOnlyData": {
        //           "DataVersion": 36,
        //           "ReadOnlyData": {
        //               "SAVED_Game_current": {
        //                   "Value": "{...}",
        //                   "LastUpdated": "2016-11-15T16:51:36.919Z"
        //               }
        //           }
        //       },
        //       "CurrencyBalance": {
        //           "CO": 15
        //       }
        //   },
        //}

        uint coinsReward = 0;
        List<string> unlockedItems = new List<string>();
        List<string> grantedItems = new List<string>();

        if (result is JsonObject)
        {
            JsonObject jsonResult = result as JsonObject;

            if (jsonResult.ContainsKey("CurrencyBalance"))
            {
                JsonObject currencyBalance = jsonResult["CurrencyBalance"] as JsonObject;
                Dictionary<string, int> balances = new Dictionary<string, int>();

                // Each currency code maps to its balance converted to int; for {"CO": 15}
                // InventoryManager receives CO=15.
                foreach (string key in currencyBalance.Keys) { balances[key] = System.Convert.ToInt32(currencyBalance[key]); }

                MonoBehaviourSingleton<InventoryManager>.Instance.SetVirtualCurrencies(balances);
            }

            if (jsonResult.ContainsKey("UserData"))
            {
                JsonObject userDataResult = jsonResult["UserData"] as JsonObject;
                // A version equal to or below the cached one is ignored, so newer data from a save
                // or login stays in place. A block with a version but no records also changes
                // nothing. For cached version 29, a block at 29 is dropped, and one at 30 with
                // records replaces the cache.
                uint newVersion = System.Convert.ToUInt32(userDataResult["DataVersion"]);

                // only process if its a newer version that holds the data
                if (newVersion > this.userDataVersion && userDataResult.ContainsKey("UserData"))
                {
                    JsonObject dic = userDataResult["UserData"] as JsonObject;
                    Dictionary<string, UserDataRecord> records = new Dictionary<string, UserDataRecord>();

                    foreach (string key in dic.Keys)
                    {
                        JsonObject recordData = dic[key] as JsonObject;
                        UserDataRecord rec = new UserDataRecord();
                        // Both fields go through Convert.ChangeType, so LastUpdated must be a
                        // value that DateTime conversion accepts, such as the timestamp shape in
                        // the sample above.
                        rec.Value = (string)System.Convert.ChangeType(recordData["Value"], typeof(string));
                        rec.LastUpdated = (DateTime)System.Convert.ChangeType(recordData["LastUpdated"], typeof(DateTime));
                        records[key] = rec;
                    }

                    // The whole cache is replaced, so keys missing from the script's records
                    // disappear locally.
                    this.userData = records;
                    this.userDataVersion = newVersion;
                }
            }

            if (jsonResult.ContainsKey("ReadOnlyData"))
            {
                JsonObject readOnlyDataResult = jsonResult["ReadOnlyData"] as JsonObject;
                // Same version guard as user data, checked against userReadOnlyDataVersion, with
                // records under a nested ReadOnlyData key.
                uint newVersion = System.Convert.ToUInt32(readOnlyDataResult["DataVersion"]);

                // only process if its a newer version that holds the data
                if (newVersion > this.userReadOnlyDataVersion && readOnlyDataResult.ContainsKey("ReadOnlyData"))
                {
                    JsonObject dic = readOnlyDataResult["ReadOnlyData"] as JsonObject;
                    Dictionary<string, UserDataRecord> records = new Dictionary<string, UserDataRecord>();

                    foreach (string key in dic.Keys)
                    {
                        JsonObject recordData = dic[key] as JsonObject;
                        UserDataRecord rec = new UserDataRecord();
                        rec.Value = (string)System.Convert.ChangeType(recordData["Value"], typeof(string));
                        rec.LastUpdated = (DateTime)System.Convert.ChangeType(recordData["LastUpdated"], typeof(DateTime));
                        records[key] = rec;
                    }

                    this.userReadOnlyData = records;
                    this.userReadOnlyDataVersion = newVersion;
                }
            }

            // Only the presence of UpdatedStats matters. It triggers a statistics fetch that runs
            // on its own, apart from the callback below.
            if (jsonResult.ContainsKey("UpdatedStats"))
            {
                var request = new GetPlayerStatisticsRequest();
                PlayFabClientAPI.GetPlayerStatistics(request, OnGetPlayerStatistics, OnCallbackError);
            }

            if (jsonResult.ContainsKey("CurrencyReward"))
            {
                coinsReward = System.Convert.ToUInt32(jsonResult["CurrencyReward"]);
            }

            if (jsonResult.ContainsKey("UnlockedItems"))
            {
                // An unlocked ID is shown by its food display name when FoodItemsManager knows it,
                // else by the raw ID; for ["apple_01"] with a food named "Apple" the list holds
                // "Apple".
                JsonArray unlockedItemIds = jsonResult["UnlockedItems"] as JsonArray;
                foreach (string itemId in unlockedItemIds)
                {
                    FoodItemDataModel food = MonoBehaviourSingleton<FoodItemsManager>.Instance.GetFoodDetails(itemId);

                    if (food != null)
                    {
                        unlockedItems.Add(food.DisplayName);
                    }
                    else
                    {
                        unlockedItems.Add(itemId);
                    }
                }
            }

            if (jsonResult.ContainsKey("GrantedItems"))
            {
                JsonArray grantedItemsData = jsonResult["GrantedItems"] as JsonArray;
                // A granted item uses its prop description first, then its wardrobe description.
                // An item found in neither is left out of the list.
                foreach (JsonObject grantedItem in grantedItemsData)
                {
                    var itemId = grantedItem["ItemId"].ToString();

                    PropDataModel prop = MonoBehaviourSingleton<ActivityManager>.Instance.GetProp(itemId);
                    WardrobeDataModel wardrobeItem = MonoBehaviourSingleton<WardrobeItemsManager>.Instance.GetWardrobeDetails(itemId);

                    if (prop != null)
                    {
                        grantedItems.Add(prop.Description);
                    }
                    else if (wardrobeItem != null)
                    {
                        grantedItems.Add(wardrobeItem.Description);
                    }
                }
            }

            // Only granted items trigger the inventory fetch, which carries the gathered coins and
            // lists to the callback; the early return keeps the callback from firing twice.
            // Unlocked items alone, or fetchInventory false, go straight to the callback below.
            if (grantedItems.Count > 0 && fetchInventory)
            {
                this.FetchUserInventory(callback, coinsReward, unlockedItems, grantedItems);
                return;
            }
        }

        if (callback != null)
        {
            callback(true, null, coinsReward, unlockedItems, grantedItems);
        }
    }

    /// <summary>
    /// Looks up PlayFab accounts tied to this Game Center ID. Only pairs that have a PlayFabId and
    /// echo the requested ID are considered, and the current account is skipped.
    /// </summary>
    public void GetLinkedGameCenterIDs(string gameCenterId)
    {
        var request = new GetPlayFabIDsFromGameCenterIDsRequest
        {
            GameCenterIDs = new List<string> { gameCenterId }
        };

        PlayFabClientAPI.GetPlayFabIDsFromGameCenterIDs(request, (result) =>
        {
            DebugLog.Info("[PlayFabManager] got {0} linked accounts for GameCenterID {1}", result.Data.Count, gameCenterId);
            foreach (GameCenterPlayFabIdPair pair in result.Data)
            {
                if (pair.PlayFabId != null && pair.GameCenterId.Equals(gameCenterId))
                {
                    if (pair.PlayFabId.Equals(this.PlayFabID))
                    {
                        DebugLog.Info("[PlayFabManager] linked account is current account, skipping {0}", pair.PlayFabId);
                    }
                    else if (!this.linkedAccounts.Exists(p => p.PlayFabId.Equals(pair.PlayFabId)))
                    {
                        DebugLog.Info("[PlayFabManager] linked account {0}", pair.PlayFabId);
                        // Pairs are appended and never cleared; an account already listed is
                        // not added again.
                        this.linkedAccounts.Add(pair);
                    }
                }
            }

        }, OnCallbackError);
    }

    /// <summary>
    /// Mirrors the Game Center lookup for Google IDs and stores the results in
    /// googleLinkedAccounts, skipping the current account and any account already listed.
    /// </summary>
    public void GetLinkedPlayGamesIDs(string playGamesId)
    {
        var request = new GetPlayFabIDsFromGoogleIDsRequest
        {
            GoogleIDs = new List<string> { playGamesId }
        };

        PlayFabClientAPI.GetPlayFabIDsFromGoogleIDs(request, (result) =>
        {
            DebugLog.Info("[PlayFabManager] got {0} linked accounts for PlayGamesID {1}", result.Data.Count, playGamesId);
            foreach (GooglePlayFabIdPair pair in result.Data)
            {
                if (pair.PlayFabId != null && pair.GoogleId.Equals(playGamesId))
                {
                    if (pair.PlayFabId.Equals(this.PlayFabID))
                    {
                        DebugLog.Info("[PlayFabManager] linked account is current account, skipping {0}", pair.PlayFabId);
                    }
                    else if (!this.googleLinkedAccounts.Exists(p => p.PlayFabId.Equals(pair.PlayFabId)))
                    {
                        DebugLog.Info("[PlayFabManager] linked account {0}", pair.PlayFabId);
                        this.googleLinkedAccounts.Add(pair);
                    }
                }
            }

        }, OnCallbackError);
    }

    /// <summary>
    /// Returns the live list, not a copy.
    /// </summary>
    public List<GameCenterPlayFabIdPair> LinkedGameCenterIDs()
    {
        return this.linkedAccounts;
    }

    public List<GooglePlayFabIdPair> LinkedPlayGamesIDs()
    {
        return this.googleLinkedAccounts;
    }

    /// <summary>
    /// Links the given Game Center ID to the logged-in account and shows a fixed English
    /// confirmation; failures use the shared error dialog.
    /// </summary>
    public void LinkGameCenterID(string gameCenterId)
    {
        var request = new LinkGameCenterAccountRequest
        {
            GameCenterId = gameCenterId
        };

        PlayFabClientAPI.LinkGameCenterAccount(request, (result) =>
        {
            DebugLog.Info("[PlayFabManager] successfully linked GameCenterID {0} to PlayFabID {1}", gameCenterId, this.PlayFabID);
            MonoBehaviourSingleton<GUIManager>.Instance.ShowAlert(false, "Account Successfully Linked!");
        }, OnCallbackError);
    }

    /// <summary>
    /// Links through a Google access token rather than an ID; success shows the same fixed
    /// confirmation, and failures go to OnCallbackError.
    /// </summary>
    public void LinkPlayGamesID(string googleAccessToken)
    {
        var request = new LinkGoogleAccountRequest
        {
            AccessToken = googleAccessToken
        };

        DebugLog.Info("[PlayFabManager] requesting link PlayGames to PlayFabID {0}", this.PlayFabID);
        PlayFabClientAPI.LinkGoogleAccount(request, (result) =>
        {
            DebugLog.Info("[PlayFabManager] successfully linked PlayGames to PlayFabID {0}", this.PlayFabID);
            MonoBehaviourSingleton<GUIManager>.Instance.ShowAlert(false, "Account Successfully Linked!");
        }, OnCallbackError);
    }
}
