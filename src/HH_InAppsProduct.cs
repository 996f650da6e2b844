/*
 * A catalogue product that can switch its active store ID between a base ID and offer IDs.
 * SetOffer stores the original ID once and switches to the matching offer. ExpireOffer switches
 * back. Both raise OnPriceChanged through RefreshPrice. CurrentPrice looks up the price for
 * whichever ID is active.
 */
using System;

[Serializable]
public class HH_InAppsProduct
{
	public HH_InAppsProductType productType;
	public string productId;
	[NonSerialized]
	string baseProductId = string.Empty;
	public string defaultPrice;

	[NonSerialized]
	private HH_InAppsOfferProduct baseProduct = null;

	public HH_InAppsOfferProduct BaseProduct
	{
		get
		{
			if (baseProduct == null)
			{
				baseProduct = new HH_InAppsOfferProduct();
				// Built lazily. If created after SetOffer, it uses the saved original ID rather
				// than the offer ID.
				baseProduct.productID = string.IsNullOrEmpty(baseProductId) ? productId : baseProductId;
				baseProduct.price = string.Empty;
			}

			return baseProduct;
		}
	}
	public HH_InAppsOfferProduct[] offerProducts;

	public bool consumablePurchase = true;
	public string productTextID = string.Empty;

	[NonSerialized]
	public bool PurchasedInStore = false;

	public event Action OnPriceChanged;
	
	public string CurrentPrice
	{
		get
		{
			// Returns the price of the active ID, or an empty string if neither the base nor any
			// offer matches.
			if (productId == BaseProduct.productID)
				return BaseProduct.price;

			for (int i = 0; i < offerProducts.Length; i++)
			{
				if (productId == offerProducts[i].productID)
					return offerProducts[i].price;
			}

			return string.Empty;
		}
	}

	public bool isOffer
	{
		get
		{
			// Compares prices, not IDs, so an offer priced the same as the base reads as false.
			return CurrentPrice != BaseProduct.price;
		}
	}

	public void SetOffer(BridgeOfferType type)
	{
		// Saves the original ID only once, so repeated offers always revert to the first ID.
		if (string.IsNullOrEmpty(baseProductId))
			baseProductId = productId;

		for (int i = 0; i < offerProducts.Length; i++)
		{
			if (offerProducts[i].type == type)
			{
				productId = offerProducts[i].productID;
				RefreshPrice();
				return;
			}
		}

		// Reached when no offer has this type, and it reverts to the base ID.
		ExpireOffer();
	}

	public void ExpireOffer()
	{
		if (!string.IsNullOrEmpty(baseProductId))
		{
			bool priceChanged = productId != baseProductId;
			productId = baseProductId;
			RefreshPrice();
		}
	}

	public void RefreshPrice()
	{
		if (OnPriceChanged != null)
			OnPriceChanged();
	}
}
