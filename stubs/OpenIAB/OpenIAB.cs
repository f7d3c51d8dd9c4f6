// Stand-in for OpenIAB: OpenIAB, an unpaid Google Play store: billing is supported, its products are listed in Products.json, nothing is owned, purchases fail as not paid.
// Only a test's own call (PayNextPurchase) pays for one purchase; nothing in the game, host or data calls it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace OnePF
{
	public class OpenIAB
	{
		private const int BillingResponseUserCanceled = 1;
		private const int BillingResponseDeveloperError = 5;
		private const int BillingResponseItemAlreadyOwned = 7;

		private static Options options;
		private static readonly Dictionary<string, Dictionary<string, string>> storeSkus = new Dictionary<string, Dictionary<string, string>>();
		private static readonly List<string> paidSkus = new List<string>();
		private static string paidFolder;
		private static readonly Dictionary<string, List<Purchase>> ownedByDevice = new Dictionary<string, List<Purchase>>();

		// The purchases the store holds for this device's user (one user per save folder).
		private static List<Purchase> owned
		{
			get
			{
				if (!ownedByDevice.ContainsKey(UnityHost.DataFolder))
					ownedByDevice[UnityHost.DataFolder] = new List<Purchase>();
				return ownedByDevice[UnityHost.DataFolder];
			}
		}

		// The user pays for the next purchase of sku (for tests only).
		public static void PayNextPurchase(string sku)
		{
			if (paidFolder != UnityHost.DataFolder)
				paidSkus.Clear();
			paidFolder = UnityHost.DataFolder;
			paidSkus.Add(sku);
		}

		public static GameObject EventManager
		{
			get { return OpenIABEventManager.Current != null ? OpenIABEventManager.Current.gameObject : null; }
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
				OpenIABEventManager.QueryInventorySucceeded(new Inventory(Listing().FindAll(p => Array.IndexOf(skus, p.Sku) >= 0)));
		}

		// The store's products, from the listing beside the program (OpenIAB/Products.json).
		private static List<SkuDetails> Listing()
		{
			string file = Path.Combine(AppContext.BaseDirectory, "OpenIAB", "Products.json");
			JsonSerializerOptions json = new JsonSerializerOptions { IncludeFields = true, ReadCommentHandling = JsonCommentHandling.Skip };
			return JsonSerializer.Deserialize<List<SkuDetails>>(File.ReadAllText(file), json);
		}

		public static void purchaseProduct(string sku, string developerPayload = "")
		{
			if (options == null || StoreSku(sku) == null)
				OpenIABEventManager.PurchaseFailed(BillingResponseDeveloperError, options == null ? "Billing is not initialized" : "Unknown sku " + sku);
			else if (owned.Exists(p => p.Sku == sku))
				OpenIABEventManager.PurchaseFailed(BillingResponseItemAlreadyOwned, "Item already owned: " + sku);
			else if (paidFolder != UnityHost.DataFolder || !paidSkus.Remove(sku))
				OpenIABEventManager.PurchaseFailed(BillingResponseUserCanceled, "Purchase not paid: " + sku);
			else
			{
				Purchase purchase = GooglePlayReceipts.Issue(sku);
				owned.Add(purchase);
				OpenIABEventManager.PurchaseSucceeded(purchase);
			}
		}

		public static void consumeProduct(Purchase purchase)
		{
			if (owned.RemoveAll(p => p.OriginalJson == purchase.OriginalJson) > 0)
				OpenIABEventManager.ConsumeSucceeded(purchase);
			else
				OpenIABEventManager.ConsumeFailed("Item not owned: " + purchase.Sku);
		}

		// Reports each owned (unconsumed) purchase, then success.
		public static void restoreTransactions()
		{
			if (options == null)
			{
				OpenIABEventManager.RestoreFailed("Billing is not initialized");
				return;
			}
			foreach (Purchase purchase in owned)
				OpenIABEventManager.TransactionRestored(purchase.Sku);
			OpenIABEventManager.RestoreSucceeded();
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
