/*
 * Wraps Google Play in-app billing for the game's purchase flow: Init subscribes to billing and
 * consumption events and starts the store, a successful init fetches prices, and PurchaseProduct
 * then buys a product, consumes it if it is consumable, and hands the result to the caller's
 * delegate. A single State field orders these steps (Init, Ready, Purchasing, Consuming,
 * InitFailed, SignedOut), and most entry points return early unless it is Ready. The static
 * isRecallingToMarket flag lets only one product-data request run at a time. Failed store replies
 * go through ParseErrorMessage and ProcessResponse, which decide whether to retry, restore, wait
 * for internet or report the error.
 */
using System;
using UnityEngine;
using System.Collections;
using Prime31;
using System.Collections.Generic;

public class GoogleMarketModule : MarketModule {
	private tk2dButton restorePurchases;
	private bool actualPricesLoaded;
	private HH_InAppsProduct lastPurchasingProductCached;
	/// <summary>
	/// Accumulated seconds of retrying consumption after errors whose text contains "async"; reset
	/// to 0 on success or on any error whose parsed code is not -1008.
	/// </summary>
	private float AsyncErrorWaitingTimer;

	public override event Action<HH_InAppsProduct> OnPurchaseRestored;
	public override event Action OnUserNotSignedIn;
	public override event Action OnUserSignedOut;
	public override event Action<string> OnPurchaseUnknownError;
	HH_InAppsController.InAppControllerState State = HH_InAppsController.InAppControllerState.Init;
	/// <summary>
	/// False only when a re-init came from OnApplicationFocus; onInitFailed checks it so that such
	/// a re-init does not open the sign-in prompt.
	/// </summary>
	bool reinitFromOnAppFocus = true;

	// Google double check
	bool isUserSignedIn = true;
	/// <summary>
	/// Static, so the busy guard is shared by every instance and by callbacks that finish after an
	/// instance is gone; each requestProductData call sets it and its callback clears it.
	/// </summary>
	private static bool isRecallingToMarket = false;

	
	void OnDestroy()
	{
		CancelInvoke();
		// Removes the handlers that Init and InitIAPSystem added, so the store manager and ad
		// bridge do not call back into a destroyed component.
		Unsubscribe();
	}

	void Unsubscribe()
	{
		OnUserNotSignedIn -= SignInGoogle;
		GoogleIABManager.billingSupportedEvent -= onInitDone;
		GoogleIABManager.billingNotSupportedEvent -= onInitFailed;
		HH_InApps current = currentPlatform;
		if (current != null && AdSystemBridge.instance)
		{
			AdSystemBridge.instance.OnOfferUpdated -= current.OnOfferUpdated;
			AdSystemBridge.instance.OnOfferExpired -= current.OnOfferExpired;
		}
	}

	protected override ProductDelegate OnPurchased
	{
		get
		{
			return base.OnPurchased;
		}
		set
		{
			// Clearing with null is always accepted; a new delegate is stored only when online, no
			// product request is running and State is Ready, otherwise the previous delegate is
			// kept.
			if (value == null || (!internetConnectionLost && !isRecallingToMarket && State == HH_InAppsController.InAppControllerState.Ready))
			{
				base.OnPurchased = value;
			}
		}
	}

	void Log(System.Object obj)
	{
		HH_InAppsController.Instance.Log(obj);
	}

	void OnLevelWasLoaded()
	{
		// The field check means the restore button is looked up and hidden only once, on the first
		// level load after UI exists.
		if (restorePurchases == null && HH_UIController.Instance != null)
		{
			restorePurchases = HH_UIController.Instance.transform
				.FindChild(HH_UIScreenState.MainMenu.ToString())
				.FindChild("A_Left_Buttons")
				.FindChild("btn_restore")
				.GetComponent<tk2dButton>();

			if (restorePurchases)
			{
				restorePurchases.gameObject.SetActive(false);
			}

		}
	}

	void OnApplicationFocus(bool focusStatus)
	{
		// Only a failed init is retried when the app regains focus; the true argument keeps that
		// retry from prompting sign-in again.
		if (focusStatus && State == HH_InAppsController.InAppControllerState.InitFailed)
		{
			ReInitIAPSystem(true);
		}
	}

	public override void Init()
	{
		base.Init();
		OnUserNotSignedIn += SignInGoogle;
		// Cached prices are loaded before the store starts, so products have prices until
		// SetPrices applies live data.
		currentPlatform.RestorePricesFromCache();
		InitIAPSystem();
	}
	
	public override void PurchaseProduct(HH_InAppsProductType productType, ProductDelegate onPurchased)
	{
		OnPurchased = onPurchased;
		HH_InAppsProduct product = currentPlatform.GetProductByType (productType);
		if (product != null) {
			PurchaseConsumable (product);
		} else {
			Debug.LogError ("Can't find product " + productType);
		}
	}
		
	/// <summary>
	/// Restores the transactions.
	/// Reloads real products info.
	/// </summary>
	public override void RestoreTransactions()
	{
		// Asks the store for an empty product list, then replays every purchased item through
		// RestoreTransactionsImmediately; does nothing if the user is not signed in or another
		// product request is running.
		if (!isUserSignedIn)
		{
			return;
		}
		if (isRecallingToMarket)
		{
			return;
		}
		Log("Restore transactions: request");
		isRecallingToMarket = true;
		IAP.requestProductData(null, new string[0], (List<IAPProduct> productsList) => {
			isRecallingToMarket = false;
			Log("product list: " + (productsList != null).ToString());

			string str = "prods: ";
			foreach (GooglePurchase tr in IAP.androidPurchasedItems)
			{
				str += tr.productId + "; ";
			}
			Log(str);
			RestoreTransactionsImmediately();
		});
	}

	
	/// <summary>
	/// Reinitializes the In App Purchase system - add delegates, init with keys
	/// </summary>
	void InitIAPSystem()
	{
		if(AdSystemBridge.instance)
		{
			AdSystemBridge.instance.OnOfferUpdated += currentPlatform.OnOfferUpdated;
			AdSystemBridge.instance.OnOfferExpired += currentPlatform.OnOfferExpired;
			
			if (AdSystemBridge.instance.currentOffer.type != BridgeOfferType.None)
			{
				currentPlatform.OnOfferUpdated(AdSystemBridge.instance.currentOffer.type);
			}
		}

		string lic = currentPlatform.appKey;
		Log("Initiazliing IAPSystem with key: " + lic);
		IAP.init(lic);
		
		// Failed consumption replies carry "productId: message". For "gems: error text" the colon
		// is at index 4, so prID becomes "gems" and the message starts two characters later with
		// "error text". A colon at index 0, or no colon, leaves prID empty.
		IAP.subscribeToConsumptions((success, productIDAndError) => {
			Log("Consume of '" + productIDAndError + "' success: " + success);
			string prID = productIDAndError;
			if (!success)
			{
				int dwPtIndex = productIDAndError.IndexOf(':');
				if (dwPtIndex > 0)
				{
					prID = productIDAndError.Substring(0, dwPtIndex);
					productIDAndError = productIDAndError.Substring(dwPtIndex + 2);
				}
				else
				{
					prID = string.Empty;
				}
			}
			// Setting Consuming first makes ProcessResponse treat a success as the end of
			// consumption rather than a fresh purchase.
			State = HH_InAppsController.InAppControllerState.Consuming;
			ProcessResponse(prID, success, productIDAndError);
		});

		// These events arrive after IAP.init and drive the state to Ready or InitFailed.
		GoogleIABManager.billingSupportedEvent += onInitDone;
		GoogleIABManager.billingNotSupportedEvent += onInitFailed;
	}


	/// <summary>
	/// Re-init with another key
	/// </summary>
	void ReInitIAPSystem(bool reinitFromOnAppFocus = false)
	{
		this.reinitFromOnAppFocus = reinitFromOnAppFocus;
		State = HH_InAppsController.InAppControllerState.Init;
		
		string lic = currentPlatform.appKey;
		Log("Re-Initializing IAPSystem with key: " + lic);
		Log(UnityEngine.StackTraceUtility.ExtractStackTrace());
		
		IAP.init(lic);
	}
	
	void onInitFailed(string error)
	{
		Log("Initializing is failed: " + error);
		Log(UnityEngine.StackTraceUtility.ExtractStackTrace());
		isRecallingToMarket = false;
		State = HH_InAppsController.InAppControllerState.InitFailed;
		int errCode = ParseErrorMessage(error);
		// Code 3 marks the user as not signed in; the sign-in prompt opens only when a purchase
		// was waiting and this failure did not follow a focus-triggered re-init.
		if (errCode == 3)
		{
			isUserSignedIn = false;
			if (lastPurchasingProductCached != null && OnUserNotSignedIn != null && !reinitFromOnAppFocus)
			{
				OnUserNotSignedIn();
			}
		}
	}
	
	void onInitDone()
	{
		Log("Initializing is done");
		isUserSignedIn = true;
		isRecallingToMarket = false;
		State = HH_InAppsController.InAppControllerState.Ready;
		// The first request may fail offline, so a second request is queued for when the
		// connection returns; actualPricesLoaded stops it from applying prices twice.
		RequestProductData();
		StartCoroutine(WaitForInternetCoroutine(RequestAfterInternetConnection));
	}
	
	private void RequestAfterInternetConnection()
	{
		if (actualPricesLoaded)
		{
			return;
		}
		RequestProductData();
	}

	void RequestProductData()
	{		
		var productIDs = currentPlatform.productsAsStringArray;
		var subsIDs = new string[0];
		// Both the initial request and the queued retry land here; only one of them can be in
		// flight because of the static guard.
		Log("Requesting product data: " + productIDs.Length + " (" + productIDs[0] + ")");
		if(isRecallingToMarket)
		{
			return;
		}
		isRecallingToMarket = true;
		
		IAP.requestProductData(subsIDs, productIDs, (List<IAPProduct> productList) => {
			isRecallingToMarket = false;
			if (productList == null)
			{
				// A null list means the request failed, so another attempt is queued for when
				// internet returns.
				StartCoroutine(WaitForInternetCoroutine(RequestAfterInternetConnection));
				return;
			}

			if (actualPricesLoaded)
			{
				return;
			}
				
			Log("Product list received: " + productList.Count);
			foreach (IAPProduct ip in productList)
			{
				Log( ip.productId + " | " + ip.title + " | " + ip.price);
			}
			actualPricesLoaded = true;
			
			currentPlatform.SetPrices(productList);	
			
			// We can restore transactions only when we have real data about products.
			RestoreTransactionsImmediately();
			// A purchase that was attempted before prices were loaded is resumed once real product
			// data has arrived.
			if(lastPurchasingProductCached != null)
			{
				PurchaseConsumable(lastPurchasingProductCached);
			}
		});
	}

	/// <summary>
	/// Restores the transactions immediately - restore all previously saved transactions
	/// </summary>
	public void RestoreTransactionsImmediately()
	{
		if (HH_Constants.debugMode)
		Debug.Log("Trying to restore transactions...");

		// If we just restoring (initial mode)
		// It is save to cut this case: maybe we are lost internet connection or user was not logged in(checked before all this way);
		EndPurchasingOperation();
		
		// Restore all finished purchases
		foreach(GooglePurchase tr in IAP.androidPurchasedItems)
		{
			RestoreProduct (tr.productId);
		}
	}

	
	/// <summary>
	/// Restores product if it was not consumed.
	/// </summary>
	/// <param name="productId">Product identifier.</param>
	public void RestoreProduct(string productId)
	{
		HH_InAppsProduct product = currentPlatform.GetProductById(productId);		
		// Marks the product so that ProcessResponse can tell a finished consumption of a restored
		// item from one that completes a new purchase.
		product.PurchasedInStore = true;
		
		if (!product.consumablePurchase)
		{
			if(OnPurchaseRestored != null)
				OnPurchaseRestored(product);
		}
		else if(HH_InAppsController.Instance.AutorestoredProductIds.Contains(product.productType))
		{
			OnPurchased = null;
			ConsumePurchase(productId);
			Log ("The product '" + productId + "' is consumed from restoring.");
		}
		else
		{
			Log ("For the product '" + productId + "' is too early.");
		}
	}
	
	/// <summary>
	/// Purchases the consumable if it is already done will ignore this request 
	/// </summary>
	/// <param name="product">Product.</param>
	public void PurchaseConsumable(HH_InAppsProduct product)
	{
		string pName = product == null ? "<null>" : product.productType.ToString();
		Log(	"Trying purchase '" + pName + "': \n" +
				" internetConnectionLost: " + internetConnectionLost + "\n" +
				" isUserSignedIn: " + isUserSignedIn + "\n" +
				" isRecallingToMarket: " + isRecallingToMarket + "\n" +
				" State: " + State);

		// Checks run in order: offline notifies and stops; not signed in fires the event that fits
		// the state (InitFailed or SignedOut); a running request or any state other than Ready
		// drops the call silently.
		if (internetConnectionLost)
		{
			InternetConnectionLost();
			return;
		}
		
		if (!isUserSignedIn)
		{
			switch (State)
			{
			case HH_InAppsController.InAppControllerState.InitFailed:
				if(OnUserNotSignedIn != null)
					OnUserNotSignedIn();
				break;
			case HH_InAppsController.InAppControllerState.SignedOut:
				if (OnUserSignedOut != null)
					OnUserSignedOut();
				break;
			}
			return;
		}

		if(isRecallingToMarket)
		{
			return;
		}

		if(State != HH_InAppsController.InAppControllerState.Ready)
		{
			return;
		}

		State = HH_InAppsController.InAppControllerState.Purchasing;
		// The cached product lets RequestProductData resume this purchase and lets the async-error
		// retry consume the right id.
		lastPurchasingProductCached = product;

		StartCoroutine(ExternalPurchaseConsumableCall(product));
	}

	IEnumerator ExternalPurchaseConsumableCall(HH_InAppsProduct product)
	{
		// Waits for the button sound to finish before the store's purchase UI opens.
		yield return new WaitForSeconds(HH_Constants.ButtonPressedSoundDuration); 
		string productId = product.productId;
		IAP.purchaseConsumableProduct(productId, (didSucceed, error) => {
			Log("Purchasing product " + productId + "; result: " + didSucceed);
			if (!didSucceed)
			{
				Log ("Purchase error: " + error);
			}
			ProcessResponse(productId, didSucceed, error);
		});
	}

	void CallOnPurchasedSafe(HH_InAppsProduct product, string productID)
	{
		// The delegate fires once and is then cleared together with the cached product; State
		// returns to Ready even when no delegate is set.
		if (null != OnPurchased)
		{
			OnPurchased(product, productID);
			OnPurchased = null;
			lastPurchasingProductCached = null;
		}

		State = HH_InAppsController.InAppControllerState.Ready;
	}
	void CallOnPurchasedSafe(string productID)
	{
		CallOnPurchasedSafe(currentPlatform.GetProductById(productID), productID);
	}

	void ConsumePurchase(string productID)
	{
		// Consumption is skipped while a product request is running, because that request's
		// callback may itself consume or restore.
		if(isRecallingToMarket)
		{
			Log ("Consumption was asked while is allready recalling to market. Breaking consumption...");
			return;
		}
		
		Log(String.Format("Consuming '{0}'.\n{1}", productID, UnityEngine.StackTraceUtility.ExtractStackTrace()));
		if (!string.IsNullOrEmpty(productID))
		{
			IAP.consumeProduct(productID);
			State = HH_InAppsController.InAppControllerState.Consuming;
		}
		else
		{
			Log ("Consumption empty ID. Breaking consumption...");
			EndPurchasingOperation();
		}
	}

	/// <summary>
	/// Used after a bad store reply: refreshes the purchase list, then consumes the product if it
	/// is a consumable that is still owned, delivers it if it is a non-consumable, or ends the
	/// operation if it was not bought. Offline, it waits for internet and then runs
	/// RestoreTransactions.
	/// </summary>
	void CheckConsumptions(string productId)
	{
		if (isRecallingToMarket)
		{
			Log ("CheckConsumptions: Something is wrong (recalling)!");
			return;
		}
		if (!AdSystemBridge.IsOnline())
		{
			Log ("CheckConsumptions: internet is lost.");
			internetConnectionLost = true;
			StartCoroutine(WaitForInternetCoroutine(RestoreTransactions, true));
			return;
		}
		isRecallingToMarket = true;
		IAP.requestProductData(null, new string[0], (List<IAPProduct> productsList) => {
			isRecallingToMarket = false;
			string str = "CheckConsumptions callback(list is null? " + (productsList == null).ToString() + ")\nProducts: ";
			if (productsList == null)
			{
				Log ("CheckConsumptions callback: internet is lost.");
				internetConnectionLost = true;
				StartCoroutine(WaitForInternetCoroutine(RestoreTransactions, true));
				return;
			}
			
			bool isBought = false;
			foreach (GooglePurchase tr in IAP.androidPurchasedItems)
			{
				if (!isBought)
				{
					// Once a match is found isBought stays true; the loop continues only to build
					// the log line.
					isBought = tr.productId == productId;
				}
				str += tr.productId + "; ";
			}
			Log (str);
			if (isBought)
			{
				HH_InAppsProduct pr = currentPlatform.GetProductById(productId);
				if(pr.consumablePurchase)
				{
					ConsumePurchase(productId);
				}
				else
				{
					CallOnPurchasedSafe(pr, productId);
				}
			}
			else
			{
				EndPurchasingOperation();
			}
		});
	}

	/// <summary>
	/// Consumes every item in the purchased list in one call and then empties the local list.
	/// </summary>
	public static void ConsumeAllPurchases()
	{
		IAP.requestProductData(null, new string[0], (List<IAPProduct> productIds) => {
			string[] products = new string[IAP.androidPurchasedItems.Count];
			for (int i = 0; i < products.Length; ++i)
			{
				products[i] = IAP.androidPurchasedItems[i].productId;
			}
			IAP.consumeProducts(products);
			IAP.androidPurchasedItems.Clear();});
	}

	void ProcessResponse(string productId, bool result, string error, int errCode = 0)
	{
		HH_InAppsProduct product = currentPlatform.GetProductById(productId);
		if (result)
		{
			AsyncErrorWaitingTimer = 0;
			// Successful replies are sorted three ways. A consumption of a restored item fires
			// OnPurchaseRestored. A non-consumable, or the end of a new consumable's consumption,
			// goes to the purchase delegate. A consumable that was just bought is consumed first,
			// and its consumption reply comes back here in the Consuming state.
			if (State == HH_InAppsController.InAppControllerState.Consuming && product.consumablePurchase && product.PurchasedInStore)
			{
				product.PurchasedInStore = false;

				if(OnPurchaseRestored != null)
					OnPurchaseRestored(product);

				EndPurchasingOperation();
			}
			else if (!product.consumablePurchase || State == HH_InAppsController.InAppControllerState.Consuming)
			{
				CallOnPurchasedSafe(productId);
			}
			else
			{
				ConsumePurchase(productId);		
			}
		}
		else
		{
			// A caller-supplied code takes precedence over parsing; -1008 is what the parser
			// returns for text it cannot read, and it is the only code that keeps the async timer
			// running.
			int errorCode = errCode == 0 ? ParseErrorMessage(error) : errCode;
			if (errorCode != -1008) AsyncErrorWaitingTimer = 0;
			switch ((HH_InAppsMarketErrorCodes)errorCode)
			{
				case HH_InAppsMarketErrorCodes.BillingUnavailable:
					// for signing out functionality
					SignOutError();
				return;

				case HH_InAppsMarketErrorCodes.ResultError:
					internetConnectionLost = true;
					InternetConnectionLost();
					StartCoroutine(WaitForInternetCoroutine(RestoreTransactions));
				return;

				case HH_InAppsMarketErrorCodes.ResultItemAllreadyOwned:
					// if there was an error on consuming (on calling ConsumePurchase(product.productID))
					// we can try to restore purchase - if there was an error,
					// means that it is still owned by user and was not consumed on market.
					RestoreTransactions();
				return;

				case HH_InAppsMarketErrorCodes.BadResponce:
					// check if item was bought, and then start consuming it
					CheckConsumptions(productId);
					return;

				case HH_InAppsMarketErrorCodes.UserCanceled:
					EndPurchasingOperation();
				return;

				case HH_InAppsMarketErrorCodes.UnknownError:
				default:
				// Replies mentioning "async" are retried through AsyncErrorFixCoroutine until
				// about 10 seconds of frame time have built up; after that, or for any other text,
				// the error is reported and the operation ends.
				if (AsyncErrorWaitingTimer > 10 || !error.Contains("async"))
				{
					AsyncErrorWaitingTimer = 0;

					if (OnPurchaseUnknownError != null)
					{
						OnPurchaseUnknownError(error);
					}

					EndPurchasingOperation();
				}
				else
				{
					StartCoroutine(AsyncErrorFixCoroutine(lastPurchasingProductCached != null ? lastPurchasingProductCached.productId : productId));
				}				
				return;
			}
		}
	}

	IEnumerator AsyncErrorFixCoroutine(string productId)
	{
		// Waits one frame before retrying, and adds that frame's duration to the timer checked
		// above.
		yield return null;

		AsyncErrorWaitingTimer += Time.deltaTime;

		ConsumePurchase(productId);
	}

	/// <summary>
	/// Parses the error message.
	/// </summary>
	/// <returns>The error message.</returns>
	/// <param name="error">Error.</param>
	int ParseErrorMessage(string error)
	{
		// Reads the integer after the colon inside the first parentheses: "Failed (response: 7)"
		// splits into "Failed ", "response: 7", "", then "response" and " 7", and trimming gives
		// 7. Text missing '(', ')' or ':', or a non-numeric value, yields -1008.
		if (error.IndexOf('(') < 0 || error.IndexOf(')') < 0 || error.IndexOf(':') < 0)
		{
			return -1008;
		}
		string s = error.Split(new char[] { '(', ')' })[1];
		s = s.Split(new char[] { ':' })[1].Trim(new char[] { ' ' });
		int errCode = 0;
		
		if (int.TryParse(s, out errCode))
			return errCode;
		
		return -1008;
	}
	
	public override IEnumerator WaitForInternetCoroutine(Action callback, bool notifyAboutError = false)
	{
		// Polls AdSystemBridge.IsOnline once per frame instead of making web requests, and sends
		// at most one connection-lost notice.
		while (!AdSystemBridge.IsOnline())
		{
			if (notifyAboutError)
			{
				notifyAboutError = false;
				InternetConnectionLost();
			}
			yield return null;
		}
		// This is for waiting for change internetConnectionLost from true to false in one frame
		// In case of we are changing internetConnectionLost to false in callback
		yield return null;
		internetConnectionLost = false;
		Log ("Internet connection restored. Callback name is " + ((callback != null && callback.Method != null) ? callback.Method.Name : "<null>"));
		callback();
	}

	void EndPurchasingOperation()
	{
		State = HH_InAppsController.InAppControllerState.Ready;
	}

	void SignOutError()
	{
		// Marks the user signed out and unbinds the billing service before starting it again; the
		// false argument lets a later code-3 init failure open the sign-in prompt.
		isUserSignedIn = false;
		State = HH_InAppsController.InAppControllerState.SignedOut;
		// unbind the service just incase because iab is in bad state
		IAP.unbindService();
		ReInitIAPSystem(false);
	}


	void SignInGoogle()
	{
		AndroidJavaObject mainActivity = AdSystemBridge.currentActivity;
		try
		{
			String[] google = { "com.google" };
			// Starts the Android account picker limited to Google accounts, passing 1000 as the
			// activity result code; any Java or managed exception is logged and not rethrown.
			AndroidJavaObject intent = new AndroidJavaClass("com.google.android.gms.common.AccountPicker").CallStatic<AndroidJavaObject>(
				"newChooseAccountIntent",
				null, // selectedAccount
				null, // allowableAccounts
				google,
				false, // alwaysPromptForAccount
				null, // descriptionOverrideText
				null, // addAccountAuthTokenType
				null, // addAccountRequredFeatures
				null);// addAccountOptions
			mainActivity.Call("startActivityForResult", intent, 1000);
		}
		catch (AndroidJavaException e)
		{
			HH_InAppsController.Instance.Log (e);
		}
		catch (Exception e)
		{
			HH_InAppsController.Instance.Log (e);
		}
		Log ("Sign in Google successful.");
	}

}
