// Stand-in for OpenIAB: OpenIABEventManager, the object the store's answers arrive at, with the static events they raise.
using System;
using UnityEngine;

namespace OnePF
{
	public class OpenIABEventManager : MonoBehaviour
	{
		internal static OpenIABEventManager Current;

		public static event Action billingSupportedEvent;
		public static event Action<string> billingNotSupportedEvent;
		public static event Action<Inventory> queryInventorySucceededEvent;
		public static event Action<string> queryInventoryFailedEvent;
		public static event Action<Purchase> purchaseSucceededEvent;
		public static event Action<int, string> purchaseFailedEvent;
		public static event Action<Purchase> consumePurchaseSucceededEvent;
		public static event Action<string> consumePurchaseFailedEvent;
		public static event Action restoreSucceededEvent;
		public static event Action<string> restoreFailedEvent;
		public static event Action<string> transactionRestoredEvent;

		private void Awake()
		{
			gameObject.name = "OpenIABEventManager";
			DontDestroyOnLoad(gameObject);
			Current = this;
		}

		private void OnDestroy()
		{
			if (Current == this)
				Current = null;
		}

		// The store answers on a later frame, and only if the event object still exists.
		private static void Deliver(Action raise)
		{
			UnityHost.Post(() =>
			{
				if (Current != null)
					raise();
				else
					Debug.Log("[OpenIAB] no OpenIABEventManager object: store answer dropped");
			});
		}

		internal static void BillingSupported(bool supported, string error)
		{
			Deliver(() =>
			{
				if (supported)
					billingSupportedEvent?.Invoke();
				else
					billingNotSupportedEvent?.Invoke(error);
			});
		}

		internal static void QueryInventorySucceeded(Inventory inventory) => Deliver(() => queryInventorySucceededEvent?.Invoke(inventory));
		internal static void QueryInventoryFailed(string error) => Deliver(() => queryInventoryFailedEvent?.Invoke(error));
		internal static void PurchaseFailed(int code, string error) => Deliver(() => purchaseFailedEvent?.Invoke(code, error));
		internal static void ConsumeFailed(string error) => Deliver(() => consumePurchaseFailedEvent?.Invoke(error));
		internal static void PurchaseSucceeded(Purchase purchase) => Deliver(() => purchaseSucceededEvent?.Invoke(purchase));
		internal static void ConsumeSucceeded(Purchase purchase) => Deliver(() => consumePurchaseSucceededEvent?.Invoke(purchase));
		internal static void TransactionRestored(string sku) => Deliver(() => transactionRestoredEvent?.Invoke(sku));
		internal static void RestoreSucceeded() => Deliver(() => restoreSucceededEvent?.Invoke());
		internal static void RestoreFailed(string error) => Deliver(() => restoreFailedEvent?.Invoke(error));
	}
}
