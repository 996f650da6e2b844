using System;
using UnityEngine;

/// <summary>
/// The market module of the Amazon build: it sells through HH_Amazon. Amazon reports only a
/// purchase that went through, so a failed one leaves the delegate waiting until the next purchase
/// replaces it.
/// </summary>
public class EditorMarketModule : MarketModule
{
	public override event Action<HH_InAppsProduct> OnPurchaseRestored;
	public override event Action OnUserNotSignedIn;
	public override event Action OnUserSignedOut;
	public override event Action<string> OnPurchaseUnknownError;

	public override void Init()
	{
		base.Init();
		HH_Amazon.OnInitDone += RequestProducts;
		HH_Amazon.OnPurchased += OnAmazonPurchased;
		HH_Amazon.Init();
	}

	void OnDestroy()
	{
		HH_Amazon.OnInitDone -= RequestProducts;
		HH_Amazon.OnPurchased -= OnAmazonPurchased;
		HH_Amazon.Deinit();
	}

	void RequestProducts()
	{
		HH_Amazon.RequestProducts(currentPlatform.productsAsStringArray);
	}

	public override void PurchaseProduct(HH_InAppsProductType productType, ProductDelegate onPurchased)
	{
		HH_InAppsProduct product = currentPlatform.GetProductByType(productType);
		if (product == null)
		{
			Debug.LogError("Can't find product " + productType);
			return;
		}
		OnPurchased = onPurchased;
		HH_Amazon.Purchase(product.productId);
	}

	/// <summary>
	/// Amazon's purchases are not restored here (HH_InAppsController skips it for the Amazon store).
	/// </summary>
	public override void RestoreTransactions()
	{
	}

	void OnAmazonPurchased(string productID)
	{
		if (OnPurchased != null)
		{
			OnPurchased(currentPlatform.GetProductById(productID), productID);
			OnPurchased = null;
		}
	}
}
