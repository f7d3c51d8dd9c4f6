// Stand-in for OpenIAB: OpenIABEventManager, the object the store's answers arrive at, with the static events they raise.
using System;
using UnityEngine;

namespace OnePF
{
	/// <summary>
	/// Unlike OpenIAB's manager, which raises each event as soon as the store's message arrives,
	/// this one queues every answer for a later frame through UnityHost.Post and skips handlers
	/// whose target is a destroyed Unity object.
	/// </summary>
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

		// Handlers of objects destroyed by a reset of the world (a new boot in the same process) are skipped.
		private static void Raise(Delegate evt, params object[] args)
		{
			if (evt == null)
				return;
			// DynamicInvoke wraps any exception a handler throws in a TargetInvocationException,
			// which a direct event call would not do, and the handlers after it are not run.
			foreach (Delegate handler in evt.GetInvocationList())
				if (!(handler.Target is UnityEngine.Object) || (UnityEngine.Object)handler.Target != null)
					handler.DynamicInvoke(args);
		}

		internal static void BillingSupported(bool supported, string error)
		{
			Deliver(() =>
			{
				if (supported)
					Raise(billingSupportedEvent);
				else
					Raise(billingNotSupportedEvent, error);
			});
		}

		internal static void QueryInventorySucceeded(Inventory inventory) => Deliver(() => Raise(queryInventorySucceededEvent, inventory));
		internal static void QueryInventoryFailed(string error) => Deliver(() => Raise(queryInventoryFailedEvent, error));
		internal static void PurchaseFailed(int code, string error) => Deliver(() => Raise(purchaseFailedEvent, code, error));
		internal static void ConsumeFailed(string error) => Deliver(() => Raise(consumePurchaseFailedEvent, error));
		internal static void PurchaseSucceeded(Purchase purchase) => Deliver(() => Raise(purchaseSucceededEvent, purchase));
		internal static void ConsumeSucceeded(Purchase purchase) => Deliver(() => Raise(consumePurchaseSucceededEvent, purchase));
		internal static void TransactionRestored(string sku) => Deliver(() => Raise(transactionRestoredEvent, sku));
		internal static void RestoreSucceeded() => Deliver(() => Raise(restoreSucceededEvent));
		internal static void RestoreFailed(string error) => Deliver(() => Raise(restoreFailedEvent, error));
	}
}
