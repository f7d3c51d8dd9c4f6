// Stand-in for OpenIAB: OpenIAB, an unpaid Google Play store: billing is supported, nothing is owned at first, purchases fail as not paid unless a test pays for the next one.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace OnePF
{
	public class OpenIAB
	{
		private const int BillingResponseUserCanceled = 1;
		private const int BillingResponseItemAlreadyOwned = 7;
		private const int BillingResponseDeveloperError = 5;

		private static Options options;
		private static bool nextPurchasePaid;
		private static readonly Dictionary<string, Dictionary<string, string>> storeSkus = new Dictionary<string, Dictionary<string, string>>();
		// Owned purchases per device (save folder), until consumed.
		private static readonly Dictionary<string, Purchase> owned = new Dictionary<string, Purchase>();

		public static GameObject EventManager
		{
			get { return OpenIABEventManager.Current != null ? OpenIABEventManager.Current.gameObject : null; }
		}

		// Test hook: the next purchaseProduct is paid (true) or fails as not paid (false, the default).
		public static void TestSetNextPurchasePaid(bool paid)
		{
			nextPurchasePaid = paid;
		}

		public static void mapSku(string sku, string storeName, string storeSku)
		{
			if (!storeSkus.ContainsKey(storeName))
				storeSkus[storeName] = new Dictionary<string, string>();
			storeSkus[storeName][sku] = storeSku;
		}

		public static void init(Options options)
		{
			OpenIAB.options = options;
			bool google = options.prefferedStoreNames.Length == 0 || Array.IndexOf(options.prefferedStoreNames, OpenIAB_Android.STORE_GOOGLE) >= 0;
			OpenIABEventManager.BillingSupported(google, google ? null : "No preferred store is installed on this device");
		}

		public static void queryInventory(string[] skus)
		{
			if (options == null)
				OpenIABEventManager.QueryInventoryFailed("Billing is not initialized");
			else
				OpenIABEventManager.QueryInventorySucceeded(new Inventory());
		}

		public static void purchaseProduct(string sku, string developerPayload = "")
		{
			bool paid = nextPurchasePaid;
			nextPurchasePaid = false;
			string storeSku = StoreSku(sku);
			if (options == null || storeSku == null)
				OpenIABEventManager.PurchaseFailed(BillingResponseDeveloperError, options == null ? "Billing is not initialized" : "Unknown sku " + sku);
			else if (owned.ContainsKey(OwnedKey(sku)))
				OpenIABEventManager.PurchaseFailed(BillingResponseItemAlreadyOwned, "Item already owned: " + sku);
			else if (!paid)
				OpenIABEventManager.PurchaseFailed(BillingResponseUserCanceled, "Purchase not paid: " + sku);
			else
			{
				Purchase purchase = new Purchase(sku, storeSku, developerPayload);
				owned[OwnedKey(sku)] = purchase;
				OpenIABEventManager.PurchaseSucceeded(purchase);
			}
		}

		public static void consumeProduct(Purchase purchase)
		{
			Purchase ownedPurchase;
			if (owned.TryGetValue(OwnedKey(purchase.Sku), out ownedPurchase) && ownedPurchase.OriginalJson == purchase.OriginalJson)
			{
				owned.Remove(OwnedKey(purchase.Sku));
				OpenIABEventManager.ConsumeSucceeded(purchase);
			}
			else
				OpenIABEventManager.ConsumeFailed("Item not owned: " + purchase.Sku);
		}

		private static string OwnedKey(string sku)
		{
			return UnityHost.DataFolder + "|" + sku;
		}

		private static string StoreSku(string sku)
		{
			Dictionary<string, string> map;
			string storeSku;
			if (storeSkus.TryGetValue(OpenIAB_Android.STORE_GOOGLE, out map) && map.TryGetValue(sku, out storeSku))
				return storeSku;
			return null;
		}
	}
}
