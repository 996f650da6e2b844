// Stand-in for Prime31's Google In-App Billing plugin (IAP combo, GoogleIABManager): billing works but
// sells nothing. Nothing is owned, every purchase and consumption fails, answers arrive a frame later.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public class IAPProduct
	{
		public string productId;
		public string title;
		public string price;
	}

	public class GooglePurchase
	{
		public string productId;
	}

	public static class IAP
	{
		public static List<GooglePurchase> androidPurchasedItems = new List<GooglePurchase>();

		static Action<bool, string> consumptionHandlers;

		public static void init(string androidPublicKey)
		{
			GoogleIABManager.Post(GoogleIABManager.RaiseBillingSupported);
		}

		// The store knows none of the products asked for, so the list is empty (null would mean no connection).
		public static void requestProductData(string[] iosProductIdentifiers, string[] androidSkus, Action<List<IAPProduct>> completionHandler)
		{
			GoogleIABManager.Post(() => completionHandler(new List<IAPProduct>()));
		}

		public static void purchaseConsumableProduct(string productId, Action<bool, string> completionHandler)
		{
			GoogleIABManager.Post(() => { Debug.Log("Google Play: Item Unavailable"); completionHandler(false, "Unable to buy item (response: 4:Item Unavailable)"); });
		}

		public static void subscribeToConsumptions(Action<bool, string> handler)
		{
			consumptionHandlers += handler;
		}

		// A failed consumption is reported as "<productId>: <error>".
		public static void consumeProduct(string productId)
		{
			GoogleIABManager.Post(() => {
				if (consumptionHandlers != null)
					consumptionHandlers(false, productId + ": Error consuming " + productId + " (response: 8:Item not owned)");
			});
		}

		public static void consumeProducts(string[] productIds)
		{
			foreach (string productId in productIds)
				consumeProduct(productId);
		}

		public static void unbindService()
		{
		}
	}

	// Delivers the store's answers on the next frame, as the billing service answers asynchronously.
	public class GoogleIABManager : MonoBehaviour
	{
		public static event Action billingSupportedEvent;
		public static event Action<string> billingNotSupportedEvent;

		static GoogleIABManager instance;
		List<Action> pending = new List<Action>();

		internal static void Post(Action answer)
		{
			if (!instance)
			{
				GameObject go = new GameObject("GoogleIABManager");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<GoogleIABManager>();
			}
			instance.pending.Add(answer);
		}

		internal static void RaiseBillingSupported()
		{
			if (billingSupportedEvent != null)
				billingSupportedEvent();
		}

		void Update()
		{
			List<Action> due = pending;
			pending = new List<Action>();
			foreach (Action answer in due)
				answer();
		}
	}
}
