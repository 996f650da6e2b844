/*
 * Describes one store's in-app catalogue: its product list plus lookup and price plumbing. Product
 * IDs are gathered from each product's base entry and its offer entries. Store prices are mapped
 * back onto those entries by ID, and each base-price update raises the product's price-changed
 * event. Prices from a Prime31 product list are both applied and saved to PlayerPrefs as
 * "id:price" pairs joined by semicolons. RestorePricesFromCache parses that string back and
 * applies it, and offer switches and expiries are passed on to every product. Logging goes through
 * HH_InAppsController.Instance, so that controller must exist first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class HH_InApps
{
	private const string CACHE_IDENTIFIER = "InAppPricesCache";

	public HH_Store store;
	public string bundleId;
	public string appKey;

	public HH_InAppsProduct[] products;

	/// <summary>
	/// Returns the first product of the given type, or null if none matches.
	/// </summary>
	public HH_InAppsProduct GetProductByType(HH_InAppsProductType type)
	{
		HH_InAppsProduct p = null;
		
		for (int i = 0; i < products.Length; i++)
		{
			if (products[i].productType == type)
			{
				p = products[i];
				break;
			}
		}

		return p;
	}

	public HH_InAppsProduct GetProductById(string id)
	{
		HH_InAppsProduct p = null;
		
		for (int i = 0; i < products.Length; i++)
		{
			if (products[i].productId == id)
			{
				p = products[i];
				break;
			}
		}

		// Only runs when no product's current ID matched. Because the break leaves only the inner
		// loop, the search continues through later products, and the last product listing the ID
		// among its offers is returned.
		if (p == null)
		{
			for (int i = 0; i < products.Length; i++)
			{
				for (int j = 0; j < products[i].offerProducts.Length; j++)
				{
					if (products[i].offerProducts[j].productID == id)
					{
						p = products[i];
						break;
					}
				}
			}
		}

		return p;
	}

	/// <summary>
	/// Lists every base ID followed by that product's offer IDs, in catalogue order, ready for a
	/// store product query.
	/// </summary>
	public string[] productsAsStringArray
	{
		get
		{
			List<string> _strs = new List<string>();

			for (int i = 0; i < products.Length; i++)
			{
				_strs.Add(products[i].BaseProduct.productID);
				for (int j = 0; j < products[i].offerProducts.Length; j++)
				{
					_strs.Add(products[i].offerProducts[j].productID);
				}

			}

			return _strs.ToArray();
		}
	}

	/// <summary>
	/// Passes the offer to every product. Products without an offer of this type fall back to their
	/// base ID.
	/// </summary>
	public void OnOfferUpdated(BridgeOfferType type)
	{
		HH_InAppsController.Instance.Log(type);
		for (int i = 0; i < products.Length; i++)
		{
			products[i].SetOffer(type);
		}
	}

	public void OnOfferExpired()
	{
		HH_InAppsController.Instance.Log("OfferExpired");
		for (int i = 0; i < products.Length; i++)
		{
			products[i].ExpireOffer();
		}
	}

    public void SetPrices(List<Prime31.IAPProduct> productList)
    {
		Dictionary<string, string> _priceDictionary = new Dictionary<string, string>();
        // Dictionary.Add throws if the store list contains the same productId twice.
        foreach (Prime31.IAPProduct product in productList)
        {
            _priceDictionary.Add(product.productId, product.price);
        }
        SetPrices(_priceDictionary);
		CachePrices(_priceDictionary);
    }

	/// <summary>
	/// IDs absent from prices are logged and keep their old price. Only base-price updates raise
	/// RefreshPrice; offer-price updates are silent.
	/// </summary>
	public void SetPrices(Dictionary<string, string> prices)
	{
		string _id;
		
		for (int i = 0; i < products.Length; i++)
		{
			_id = products[i].BaseProduct.productID;
			if (!prices.ContainsKey(_id))
			{
				HH_InAppsController.Instance.Log(_id + " missing!");
			}
			else
			{
				products[i].BaseProduct.price = prices[_id];
				products[i].RefreshPrice();
			}
			 

			for (int j = 0; j < products[i].offerProducts.Length; j++)
			{
				_id = products[i].offerProducts[j].productID;
				if (!prices.ContainsKey(_id))
				{
					HH_InAppsController.Instance.Log(_id + " missing!");
				}
				else
				{
					products[i].offerProducts[j].price = prices[_id];
				}
			}
		}


	}


	/// <summary>
	/// The example prices {a: "$1", b: "$2"} are stored as "a:$1;b:$2". A key or price containing
	/// ':' or ';' will not survive parsing back.
	/// </summary>
	public void CachePrices(Dictionary<string, string> prices)
	{
		string cache = string.Empty;
		foreach(KeyValuePair<string, string> pair in prices)
		{
			string nextPair = string.Format("{0}:{1}", pair.Key, pair.Value);

			if (string.IsNullOrEmpty(cache))
			cache = nextPair;
			else
			cache = string.Format("{0};{1}", cache, nextPair);
		}

		PlayerPrefs.SetString(CACHE_IDENTIFIER, cache);
	}

	public void RestorePricesFromCache()
	{
		string cachedPricesList = PlayerPrefs.GetString(CACHE_IDENTIFIER, string.Empty);

		if (!string.IsNullOrEmpty(cachedPricesList))
		{
			Dictionary<string, string> cachedPrices = new Dictionary<string, string>();

			string[] pairStrings = cachedPricesList.Split(';');

			for (int i = 0; i < pairStrings.Length; i++)
			{
				// Uses parts 0 and 1 only. An entry without a colon throws
				// IndexOutOfRangeException, and a repeated key makes Add throw.
				string[] pairString = pairStrings[i].Split(':');
				cachedPrices.Add(pairString[0], pairString[1]);
			}

			SetPrices(cachedPrices);
		}
	}
}
