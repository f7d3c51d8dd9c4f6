/*
 * Runs in-app purchases through OpenIAB against the Google Play store and confirms each finished
 * purchase with PlayFab receipt validation. Start maps every SKU in _skuList and initializes
 * billing. The billing-supported event then queries the inventory, which fills the three price
 * caches read by GetPrice and GetMarketPrice. A Buy method stores one callback, item and presenter
 * and starts the store purchase; the purchase, consume and validation handlers later report the
 * outcome and clear that pending state. Restored transactions unlock wardrobe items or special
 * packs again through their managers.
 */
using System.Collections.Generic;
using OnePF;
using PlayFab;
using PlayFab.ClientModels;
using UI;
using Utils;

/// <summary>
/// Only one purchase can be pending at a time, because each Buy call overwrites the shared
/// callback, item and presenter fields.
/// </summary>
public class PaymentManager : MonoBehaviourSingleton<PaymentManager>, ManagerInterface
{
	/// <summary>
	/// Pending purchase state: each callback and item pair is set by its Buy method and nulled once
	/// a result is reported, so a non-null callback marks which kind of purchase is in flight.
	/// </summary>
	private CoinPurchasedCallback OnCoinsPurchased;
	private CoinsDataModel _coinsShopItem;
	private PowerupPurchasedCallback OnPowerupPurchased;
	private PowerupDataModel _powerupShopItem;
	private WardrobePurchasedCallback OnWardrobePurchased;
	private WardrobeDataModel _wardrobeShopItem;
	private SpecialPackPurchasedCallback OnSpecialPackPurchased;
	private SpecialPackDataModel _specialPackShopItem;

	/// <summary>
	/// Shared by all four purchase kinds and handed back to whichever callback reports the result.
	/// </summary>
	private ShopItemViewPresenter _presenterItemView;

	public const string SKU_WEARABLE1 = "com.fitthefat2.wearable1";
	public const string SKU_WEARABLE2 = "com.fitthefat2.wearable2";
	public const string SKU_WEARABLE3 = "com.fitthefat2.wearable3";
	public const string SKU_WEARABLE4 = "com.fitthefat2.wearable4";
	public const string SKU_WEARABLE5 = "com.fitthefat2.wearable5";
	public const string SKU_WEARABLE6 = "com.fitthefat2.wearable6";
	public const string SKU_WEARABLE7 = "com.fitthefat2.wearable7";
	public const string SKU_WEARABLE8 = "com.fitthefat2.wearable8";
	public const string SKU_WEARABLE9 = "com.fitthefat2.wearable9";
	public const string SKU_WEARABLE10 = "com.fitthefat2.wearable10";

	public const string SKU_REMOVE_ADS = "com.fitthefat2.removeads";

	public const string SKU_COIN_SMALL = "com.fitthefat2.smallcoin";
	public const string SKU_COIN_MEDIUM = "com.fitthefat2.mediumcoin";
	public const string SKU_COIN_LARGE = "com.fitthefat2.largecoin";
	public const string SKU_COIN_XLARGE = "com.fitthefat2.xlargecoin";
	public const string SKU_COIN_HUGE = "com.fitthefat2.hugecoin";

	public const string SKU_HUNGER1 = "com.fitthefat2.hunger1";
	public const string SKU_HUNGER2 = "com.fitthefat2.hunger2";
	public const string SKU_STAMINA1 = "com.fitthefat2.stamina1";
	public const string SKU_STAMINA3 = "com.fitthefat2.stamina3";
	public const string SKU_FATLOSS1 = "com.fitthefat2.fatloss1";
	public const string SKU_FATLOSS2 = "com.fitthefat2.fatloss2";
	public const string SKU_FATLOSS3 = "com.fitthefat2.fatloss3";
	public const string SKU_WEIGHT1 = "com.fitthefat2.weight1";
	public const string SKU_WEIGHT2 = "com.fitthefat2.weight2";
	public const string SKU_WEIGHT3 = "com.fitthefat2.weight3";

	public const string SKU_BEGINNERPACKAGE = "com.fitthefat2.beginnerpackage";
	public const string SKU_INTERMEDIATEPACKAGE = "com.fitthefat2.intermediatepackage";
	public const string SKU_EXPERTPACKAGE = "com.fitthefat2.expertpackage";



	/// <summary>
	/// Every SKU here is mapped at Start, queried for prices and accepted by IsStoreItem; a new
	/// product needs its constant added here as well, or it is neither mapped nor priced.
	/// </summary>
	private string[] _skuList = { 
		SKU_WEARABLE1, SKU_WEARABLE2, SKU_WEARABLE3, SKU_WEARABLE4, SKU_WEARABLE5, 
		SKU_WEARABLE6, SKU_WEARABLE7, SKU_WEARABLE8, SKU_WEARABLE9, SKU_WEARABLE10,
		SKU_REMOVE_ADS,
		SKU_COIN_SMALL, SKU_COIN_MEDIUM, SKU_COIN_LARGE, SKU_COIN_XLARGE, SKU_COIN_HUGE,
		SKU_HUNGER1, SKU_HUNGER2, SKU_STAMINA1, SKU_STAMINA3, SKU_FATLOSS1,
		SKU_FATLOSS2, SKU_FATLOSS3, SKU_WEIGHT1, SKU_WEIGHT2, SKU_WEIGHT3,
		SKU_BEGINNERPACKAGE, SKU_INTERMEDIATEPACKAGE, SKU_EXPERTPACKAGE
	};

	/// <summary>
	/// All three are keyed by SKU and filled by OnQueryInventorySucceededEvent: the store's
	/// formatted price text, its currency code, and the numeric price parsed from PriceValue.
	/// </summary>
	private Dictionary<string, string> _storePrices;
	private Dictionary<string, string> _skuCurrencyCodes;
	private Dictionary<string, float> _skuPrices;

	/// <summary>
	/// Created in Awake so lookups made before the inventory arrives find empty dictionaries rather
	/// than null.
	/// </summary>
	private void Awake()
	{
		_storePrices = new Dictionary<string, string>();
		_skuCurrencyCodes = new Dictionary<string, string>();
		_skuPrices = new Dictionary<string, float>();
	}

	private void Start()
	{
		// The event manager receives the billing callbacks; one is added on a new GameObject if
		// none exists, so events raised after init have a receiver.
		if (OpenIAB.EventManager == null)
		{
			new UnityEngine.GameObject().AddComponent<OpenIABEventManager>();
		}

		// Mapping is done before OpenIAB.init is called.
		MapSKUs();
		Options opt = new Options();

		opt.checkInventory = false;
        opt.prefferedStoreNames = new string[] { OpenIAB_Android.STORE_GOOGLE };
        opt.verifyMode = OptionsVerifyMode.VERIFY_ONLY_KNOWN;
		opt.storeKeys.Add(OpenIAB_Android.STORE_GOOGLE, "YOUR_GOOGLE_PLAY_PUBLIC_KEY");
		
		// The result of init arrives later as billingSupportedEvent or billingNotSupportedEvent.
		OpenIAB.init(opt);
	}

	#region ManagerInterface implementation

	/// <summary>
	/// These interface methods do nothing and Ready always returns true, so callers never wait on
	/// this manager.
	/// </summary>
	public void Initialize () { }
	public void PostInitialize () { }
	public bool Ready () { return true; }

	#endregion

	/// <summary>
	/// Unity runs OnEnable before Start, so these handlers are attached before OpenIAB.init can
	/// raise any event.
	/// </summary>
	public void OnEnable()
	{
        OpenIABEventManager.billingSupportedEvent += OnBillingSupportedEvent;
        OpenIABEventManager.billingNotSupportedEvent += OnBillingNotSupportedEvent;
        OpenIABEventManager.queryInventorySucceededEvent += OnQueryInventorySucceededEvent;
        OpenIABEventManager.queryInventoryFailedEvent += OnQueryInventoryFailedEvent;
        OpenIABEventManager.purchaseSucceededEvent += OnPurchaseSucceededEvent;
        OpenIABEventManager.purchaseFailedEvent += OnPurchaseFailedEvent;
		OpenIABEventManager.consumePurchaseSucceededEvent += OnConsumeSucceededEvent;
		OpenIABEventManager.consumePurchaseFailedEvent += OnConsumeFailedEvent;
		OpenIABEventManager.restoreSucceededEvent += OnRestoreSucceededEvent;
		OpenIABEventManager.restoreFailedEvent += OnRestoreFailedEvent;
		OpenIABEventManager.transactionRestoredEvent += OnTransactionRestoredEvent;
	}

	private void MapSKUs() 
	{
		for (int i = 0; i < _skuList.Length; i++) 
		{
			MapSku(_skuList[i]);
        }
    }

	private void MapSku(string sku)
	{
		// Each SKU is mapped to the identical ID on the Google store.
		OpenIAB.mapSku(sku, OpenIAB_Android.STORE_GOOGLE, sku);
	}

	/// <summary>
	/// Stores the callback, presenter and item, then buys the item's ItemId as the SKU. Starting a
	/// second Buy of another kind before the first finishes leaves both callbacks set;
	/// ValidateSuccessful then reports only the first in its fixed order and clears both.
	/// </summary>
	public void BuyCoins(CoinPurchasedCallback callback, ShopItemViewPresenter itemView, CoinsDataModel shopItem)
	{
		OnCoinsPurchased = callback;
		_presenterItemView = itemView;
		_coinsShopItem = shopItem;

		BuyItem(shopItem.ItemId);
    }

	public void BuyPowerup(PowerupPurchasedCallback callback, ShopItemViewPresenter itemView, PowerupDataModel shopItem)
    {        
		OnPowerupPurchased = callback;
		_presenterItemView = itemView;
        _powerupShopItem = shopItem;

		BuyItem(shopItem.ItemId);
	}

	public void BuyWardrobe(WardrobePurchasedCallback callback, ShopItemViewPresenter itemView, WardrobeDataModel shopItem)
    {        
		OnWardrobePurchased = callback;
		_presenterItemView = itemView;
        _wardrobeShopItem = shopItem;

		BuyItem(shopItem.ItemId);
	}

	public void BuySpecialPack(SpecialPackPurchasedCallback callback, ShopItemViewPresenter itemView, SpecialPackDataModel shopItem)
    {        
		OnSpecialPackPurchased = callback;
		_presenterItemView = itemView;
        _specialPackShopItem = shopItem;

		BuyItem(shopItem.ItemId);
	}

	private void BuyItem(string itemId)
    {
        // The purchase is started with an empty developer payload.
        OpenIAB.purchaseProduct(itemId, string.Empty);
	}

	public void RestorePurchases()
    {
        // The progress window stays up until OnRestoreSucceededEvent or OnRestoreFailedEvent hides
        // it.
        MonoBehaviourSingleton<GUIManager>.Instance.ShowProgressWindow(GUIManager.ProgressType.AwardItems);
        DebugLog.Info("[PaymentManager] Restoring purchases");
        OpenIAB.restoreTransactions();
    }

	public delegate void CoinPurchasedCallback(bool success, ShopItemViewPresenter itemView, CoinsDataModel shopItem);
	public delegate void PowerupPurchasedCallback(bool success, ShopItemViewPresenter itemView, PowerupDataModel shopItem);
	public delegate void SpecialPackPurchasedCallback(bool success, ShopItemViewPresenter itemView, SpecialPackDataModel shopItem);
	public delegate void WardrobePurchasedCallback(bool success, ShopItemViewPresenter itemView, WardrobeDataModel shopItem);

	public bool IsStoreItem(string itemId)
	{
		// IndexOf returns -1 for an ID absent from _skuList, which yields false.
		return System.Array.IndexOf(_skuList, itemId) >= 0;
	}

	public float GetPrice(string itemId)
	{
		float price;
		// TryGetValue sets price to its default on a miss, so this returns 0 when the inventory
		// has not arrived, the SKU is unknown, or its PriceValue did not parse.
		_skuPrices.TryGetValue(itemId, out price);
		return price;
	}

	/// <summary>
	/// The result reflects only whether the formatted store price was found; a missing currency
	/// code logs a warning but does not change the return value.
	/// </summary>
	public bool GetMarketPrice(string itemId, out string marketPrice, out string currencyCode)
	{
		marketPrice = string.Empty;
		currencyCode = "$";

		var ready = _storePrices.TryGetValue(itemId, out marketPrice);
		if (!ready)
		{
			DebugLog.Warning("[PaymentManager] can't get market price for {0}", itemId);
		}

		if (!_skuCurrencyCodes.TryGetValue(itemId, out currencyCode))
		{
			DebugLog.Warning("[PaymentManager] can't get currencyCode for {0}", itemId);
		}

        return ready;
	}

	/// <summary>
	/// Only a wardrobe item that exists and is not yet owned is granted, through PurchaseDiscounted
	/// with "Restore"; the progress window is hidden whatever result the callback gets.
	/// </summary>
	private void UnlockWardrobeItem(string wardrobeId)
	{
		WardrobeDataModel wardrobeDataModel = MonoBehaviourSingleton<WardrobeItemsManager>.Instance.GetWardrobeDetails(wardrobeId);
		if (wardrobeDataModel != null && !wardrobeDataModel.Purchased())
		{
			MonoBehaviourSingleton<GUIManager>.Instance.ShowProgressWindow(GUIManager.ProgressType.Purchase);
			wardrobeDataModel.PurchaseDiscounted("Restore", delegate (bool result, string errorMessage)
			{
				MonoBehaviourSingleton<GUIManager>.Instance.HideProgressWindow();
			});
		}
		else
		{
			DebugLog.Info("[PaymentManager] Wearable {0} null or unlocked: {1}", wardrobeId, (wardrobeDataModel == null) ? "null" : wardrobeDataModel.Purchased().ToString());
		}
	}

	/// <summary>
	/// Same restore path as UnlockWardrobeItem, but for special packs and with the AwardItems
	/// progress window.
	/// </summary>
	private void RecoveredSpecialPackage(string packageId)
	{
		SpecialPackDataModel specialPackDataModel = MonoBehaviourSingleton<SpecialPackItemsManager>.Instance.GetSpecialPackDetails(packageId);
		if (specialPackDataModel != null && !specialPackDataModel.Purchased())
		{
			MonoBehaviourSingleton<GUIManager>.Instance.ShowProgressWindow(GUIManager.ProgressType.AwardItems);
			specialPackDataModel.PurchaseDiscounted("Restore", delegate (bool result, string errorMessage)
			{
				MonoBehaviourSingleton<GUIManager>.Instance.HideProgressWindow();
			});
		}
		else
		{
			DebugLog.Info("[PaymentManager] Wearable {0} null or unlocked: {1}", packageId, (specialPackDataModel == null) ? "null" : specialPackDataModel.Purchased().ToString());
		}
	}

	#region openiab_event_listeners

	void OnBillingSupportedEvent() 
	{
        DebugLog.Info("[PaymentManager] Billing supported. Querying inventory.");
		// Queries every known SKU so the price caches cover the whole list.
		OpenIAB.queryInventory(_skuList);
	}
	void OnBillingNotSupportedEvent(string error) 
	{
        DebugLog.Info("[PaymentManager] Billing not supported: {0}", error);
	}
	void OnQueryInventorySucceededEvent(Inventory inventory) 
	{
		// Cleared first so a repeated inventory query does not hit Dictionary.Add's duplicate-key
		// exception; a SKU listed twice in one inventory would still throw.
		_skuPrices.Clear();
		_skuCurrencyCodes.Clear();
		_storePrices.Clear();
		var skus = inventory.GetAllAvailableSkus();
		for(int i = 0; i < skus.Count; ++i)
		{
			var item = skus[i];
			_skuCurrencyCodes.Add(item.Sku, item.CurrencyCode);

			float priceValue;
			// The formatted price is stored even when parsing fails, so GetMarketPrice can succeed
			// while GetPrice returns 0 for the same SKU.
			if (float.TryParse(item.PriceValue, out priceValue))
			{
				_skuPrices.Add(item.Sku, priceValue);
			}

			_storePrices.Add(item.Sku, item.Price);
			DebugLog.Info("[PaymentManager] sku details {0}", item);
		}
	}
	void OnQueryInventoryFailedEvent(string error) 
	{
        string message = string.Format("[PaymentManager] Query inventory failed: {0}", error);
        DebugLog.Error(message);
	}

	void OnPurchaseSucceededEvent(Purchase purchase)
    {
        DebugLog.Info("[PaymentManager] Shop purchase finished: {0}", purchase.Sku);

        // Coin and powerup SKUs are consumed first and validated in OnConsumeSucceededEvent; every
        // other SKU, including ones not listed here, is validated directly.
        switch (purchase.Sku)
		{
			case SKU_COIN_SMALL:
			case SKU_COIN_MEDIUM:
			case SKU_COIN_LARGE:
			case SKU_COIN_XLARGE:
			case SKU_COIN_HUGE:

			case SKU_HUNGER1:
			case SKU_HUNGER2:
			case SKU_STAMINA1:
			case SKU_STAMINA3:
			case SKU_FATLOSS1:
			case SKU_FATLOSS2:
			case SKU_FATLOSS3:
			case SKU_WEIGHT1:
			case SKU_WEIGHT2:
			case SKU_WEIGHT3:			
			{
				OpenIAB.consumeProduct(purchase);
			}
			break;

			default:
			{				
				ValidatePurchase(purchase);
			}
			break;
		}		
	}

    /// <summary>
    /// Each pending callback is told the purchase failed, and a coin failure also shows an
    /// interstitial before its callback runs. The presenter is cleared only after all the
    /// callbacks, so each of them still receives it.
    /// </summary>
    void OnPurchaseFailedEvent(int code, string error)
    {
		if (OnCoinsPurchased != null)
		{
			MonoBehaviourSingleton<AdsManager>.Instance.ShowInterstitial("CoinPurchaseCancelled");

            OnCoinsPurchased(false, _presenterItemView, _coinsShopItem);
			OnCoinsPurchased = null;
			_coinsShopItem = null;
		}

		if (OnPowerupPurchased != null)
		{
			OnPowerupPurchased(false, _presenterItemView, _powerupShopItem);
			OnPowerupPurchased = null;
			_powerupShopItem = null;
		}

		if (OnSpecialPackPurchased != null)
		{
			OnSpecialPackPurchased(false, _presenterItemView, _specialPackShopItem);
			OnSpecialPackPurchased = null;
			_specialPackShopItem = null;
		}

		if (OnWardrobePurchased != null)
		{
			OnWardrobePurchased(false, _presenterItemView, _wardrobeShopItem);
			OnWardrobePurchased = null;
			_wardrobeShopItem = null;
		}

		_presenterItemView = null;

        string message = string.Format("[PaymentManager] Purchase failed: {0} - {1}", code, error);
        DebugLog.Error(message);
	}

    void ValidatePurchase(Purchase purchase)
    {
		// PlayFab is given the raw receipt JSON and its signature; success leads to
		// ValidateSuccessful and an error to OnPlayFabError.
		var request = new ValidateGooglePlayPurchaseRequest()
        {
            ReceiptJson = purchase.OriginalJson,
			Signature = purchase.Signature
        };

        PlayFabClientAPI.ValidateGooglePlayPurchase(request, (result) =>
			{
				ValidateSuccessful();
			},
			(error) => OnPlayFabError(error)
		);
    }

    void OnConsumeSucceededEvent(Purchase purchase)
    {
        // Consumable purchases reach validation only here, after the store confirms consumption.
        DebugLog.Info("[PaymentManager] consumed {0}, validating receipt", purchase.Sku);

		var request = new ValidateGooglePlayPurchaseRequest()
        {
            ReceiptJson = purchase.OriginalJson,
			Signature = purchase.Signature
        };

        PlayFabClientAPI.ValidateGooglePlayPurchase(request, (result) =>
        {
            ValidateSuccessful();
		}, 
		(error) => OnPlayFabError(error)
        );
    }

    /// <summary>
    /// Only the first non-null callback is invoked, checked in the order coins, powerup, wardrobe,
    /// special pack; all pending state is then cleared regardless of which one ran.
    /// </summary>
    void ValidateSuccessful()
    {
        if (OnCoinsPurchased != null)
        {
            OnCoinsPurchased(true, _presenterItemView, _coinsShopItem);
        }
        else if (OnPowerupPurchased != null)
        {
            OnPowerupPurchased(true, _presenterItemView, _powerupShopItem);
        }
        else if (OnWardrobePurchased != null)
        {
            OnWardrobePurchased(true, _presenterItemView, _wardrobeShopItem);
		}
		else if (OnSpecialPackPurchased != null)
		{
			OnSpecialPackPurchased(true, _presenterItemView, _specialPackShopItem);
		}

        _presenterItemView = null;

        OnCoinsPurchased = null;
        _coinsShopItem = null;

        OnPowerupPurchased = null;
        _powerupShopItem = null;

        OnWardrobePurchased = null;
        _wardrobeShopItem = null;

		OnSpecialPackPurchased = null;
		_specialPackShopItem = null;
    }

    /// <summary>
    /// Clears pending state without invoking any callback, so the caller receives no result for
    /// this purchase.
    /// </summary>
    void OnConsumeFailedEvent(string error)
	{
		DebugLog.Info("[PaymentManager] Consume failed: {0}", error);

		_presenterItemView = null;

		OnCoinsPurchased = null;
		_coinsShopItem = null;

		OnPowerupPurchased = null;
		_powerupShopItem = null;

		OnSpecialPackPurchased = null;
		_specialPackShopItem = null;
	}

	/// <summary>
	/// Pending state is cleared without invoking any callback, and the error is handed to
	/// PlayFabManager to handle.
	/// </summary>
	void OnPlayFabError(PlayFabError error)
	{
        _presenterItemView = null;

        OnCoinsPurchased = null;
        _coinsShopItem = null;

        OnPowerupPurchased = null;
        _powerupShopItem = null;

        OnWardrobePurchased = null;
        _wardrobeShopItem = null;

		OnSpecialPackPurchased = null;
		_specialPackShopItem = null;

		MonoBehaviourSingleton<PlayFabManager>.Instance.OnCallbackError(error);
	}

	void OnRestoreSucceededEvent()
    {
		MonoBehaviourSingleton<GUIManager>.Instance.HideProgressWindow();

		// Shows a localized confirmation once the restore completes.
		MonoBehaviourSingleton<GUIManager>.Instance.ShowAlert(false, MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$restorepurchases.successful.text"), null, null);

        DebugLog.Info("[PaymentManager] Restore Purchases succeeded!");
	}

	void OnRestoreFailedEvent(string error)
    {
		MonoBehaviourSingleton<GUIManager>.Instance.HideProgressWindow();

		// Shows a localized failure message and logs the store's error text.
		MonoBehaviourSingleton<GUIManager>.Instance.ShowAlert(false, MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$restorepurchases.failed.text"), null, null);

        string message = string.Format("[PaymentManager] Restore purchases failed: {0}", error);
        DebugLog.Error(message);
	}

	void OnTransactionRestoredEvent(string sku)
	{
		DebugLog.Info("[PaymentManager] Transaction restored: {0}", sku);

		// A restored SKU is dropped with only a log line when either the powerup or the wardrobe
		// manager instance is missing.
		if (MonoBehaviourSingleton<PowerupItemsManager>.Instance == null || MonoBehaviourSingleton<WardrobeItemsManager>.Instance == null)
		{
			DebugLog.Info("[PaymentManager] Managers not initialized");
			return;
		}

		// The package SKUs and remove-ads are restored as special packs. Every other SKU, coin and
		// powerup SKUs included, goes to UnlockWardrobeItem, which logs and skips any ID whose
		// wardrobe details come back null.
		switch (sku)
		{
			case SKU_BEGINNERPACKAGE:
			case SKU_INTERMEDIATEPACKAGE:
			case SKU_EXPERTPACKAGE:
			case SKU_REMOVE_ADS:
				RecoveredSpecialPackage(sku);
				break;
			default:
				UnlockWardrobeItem(sku);
				break;
		}
	}

	#endregion
}
