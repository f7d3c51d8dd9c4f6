// Stand-in for OpenIAB: OpenIAB, an unpaid Google Play store: billing is supported, nothing is owned, purchases fail as not paid.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace OnePF
{
	public class OpenIAB
	{
		private const int BillingResponseUserCanceled = 1;
		private const int BillingResponseDeveloperError = 5;

		private static Options options;
		private static readonly Dictionary<string, Dictionary<string, string>> storeSkus = new Dictionary<string, Dictionary<string, string>>();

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
				OpenIABEventManager.QueryInventorySucceeded(new Inventory());
		}

		public static void purchaseProduct(string sku, string developerPayload = "")
		{
			if (options == null || StoreSku(sku) == null)
				OpenIABEventManager.PurchaseFailed(BillingResponseDeveloperError, options == null ? "Billing is not initialized" : "Unknown sku " + sku);
			else
				OpenIABEventManager.PurchaseFailed(BillingResponseUserCanceled, "Purchase not paid: " + sku);
		}

		public static void consumeProduct(Purchase purchase)
		{
			OpenIABEventManager.ConsumeFailed("Item not owned: " + purchase.Sku);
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
