/*
 * Base for store-specific purchase modules: Init picks the current platform's product data from
 * the controller, subclasses implement purchasing and restoring, and the shared helpers track lost
 * internet connections and wait for them to return before running a callback.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public abstract class MarketModule : MonoBehaviour
{
	public delegate void ProductDelegate(HH_InAppsProduct product, string productID);

	protected HH_InApps currentPlatform;
	protected bool internetConnectionLost;

	/// <summary>
	/// Virtual so that subclasses can filter which delegates are stored.
	/// </summary>
	virtual protected ProductDelegate OnPurchased { get; set; }
	public abstract event System.Action<HH_InAppsProduct> OnPurchaseRestored;

	public abstract event System.Action OnUserNotSignedIn;
	public abstract event System.Action OnUserSignedOut;
	public abstract event System.Action<string> OnPurchaseUnknownError;
	public event System.Action OnInternetConnectionLost;

	public virtual void Init()
	{
		// Stays null when the controller has no in-app info, so subclasses that use it need that
		// info set first.
		currentPlatform = null;
		if (HH_InAppsController.Instance.inAppsInfo != null)
		{
			currentPlatform = HH_InAppsController.Instance.inAppsInfo.currentPlatform;
		}
	}

	public abstract void PurchaseProduct(HH_InAppsProductType productType, ProductDelegate onPurchased);

	public abstract void RestoreTransactions();

	public void InternetConnectionLost()
	{
		if (OnInternetConnectionLost != null)
		{
			OnInternetConnectionLost();
		}
	}
	public virtual IEnumerator WaitForInternetCoroutine(Action callback, bool notifyAboutError = false)
	{
		WWW www = null;
		
		// Repeats a web request to the checking URL until one succeeds; the notice fires only
		// after a failed attempt, because www is still null on the first pass.
		do
		{
			if (notifyAboutError && www != null)
			{
				notifyAboutError = false;
				InternetConnectionLost();
			}
			www = new WWW(HH_Constants.internetCheckingUrl);
			yield return www;
		}
		while (!string.IsNullOrEmpty(www.error));
		
		internetConnectionLost = false;
		HH_InAppsController.Instance.Log ("Internet connection restored.");
		callback();
	}
}
