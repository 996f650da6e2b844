// Stand-in for the Amazon In-App Purchasing v2 plugin (com.amazon.device.iap.cpt): no Amazon store here,
// so every request is answered at once with status "FAILED", no products and no receipt.
using System.Collections.Generic;

namespace com.amazon.device.iap.cpt
{
	public delegate void GetUserDataResponseDelegate(GetUserDataResponse response);
	public delegate void GetProductDataResponseDelegate(GetProductDataResponse response);
	public delegate void PurchaseResponseDelegate(PurchaseResponse response);

	public interface IAmazonIapV2
	{
		void AddGetUserDataResponseListener(GetUserDataResponseDelegate listener);
		void RemoveGetUserDataResponseListener(GetUserDataResponseDelegate listener);
		void AddGetProductDataResponseListener(GetProductDataResponseDelegate listener);
		void RemoveGetProductDataResponseListener(GetProductDataResponseDelegate listener);
		void AddPurchaseResponseListener(PurchaseResponseDelegate listener);
		void RemovePurchaseResponseListener(PurchaseResponseDelegate listener);
		void GetUserData();
		void GetProductData(SkusInput skusInput);
		void Purchase(SkuInput skuInput);
	}

	public class AmazonIapV2Impl : IAmazonIapV2
	{
		public static IAmazonIapV2 Instance { get; } = new AmazonIapV2Impl();

		GetUserDataResponseDelegate userDataListeners;
		GetProductDataResponseDelegate productDataListeners;
		PurchaseResponseDelegate purchaseListeners;

		public void AddGetUserDataResponseListener(GetUserDataResponseDelegate listener) { userDataListeners += listener; }
		public void RemoveGetUserDataResponseListener(GetUserDataResponseDelegate listener) { userDataListeners -= listener; }
		public void AddGetProductDataResponseListener(GetProductDataResponseDelegate listener) { productDataListeners += listener; }
		public void RemoveGetProductDataResponseListener(GetProductDataResponseDelegate listener) { productDataListeners -= listener; }
		public void AddPurchaseResponseListener(PurchaseResponseDelegate listener) { purchaseListeners += listener; }
		public void RemovePurchaseResponseListener(PurchaseResponseDelegate listener) { purchaseListeners -= listener; }

		/// <summary>
		/// The listener runs inside this call and RequestId stays null; the real plugin returns a
		/// RequestOutput carrying the request id and answers later through the listener.
		/// </summary>
		public void GetUserData()
		{
			if (userDataListeners != null)
				userDataListeners(new GetUserDataResponse { AmazonUserData = new AmazonUserData(), Status = "FAILED" });
		}

		public void GetProductData(SkusInput skusInput)
		{
			if (productDataListeners != null)
				productDataListeners(new GetProductDataResponse { ProductDataMap = new Dictionary<string, ProductData>(), UnavailableSkus = new List<string>(skusInput.Skus), Status = "FAILED" });
		}

		public void Purchase(SkuInput skuInput)
		{
			if (purchaseListeners != null)
				purchaseListeners(new PurchaseResponse { AmazonUserData = new AmazonUserData(), PurchaseReceipt = new PurchaseReceipt(), Status = "FAILED" });
		}
	}

	public class SkusInput
	{
		public List<string> Skus { get; set; }
	}

	public class SkuInput
	{
		public string Sku { get; set; }
	}

	public class AmazonUserData
	{
		public string UserId { get; set; }
		public string Marketplace { get; set; }
	}

	/// <summary>
	/// It is empty here; the real ProductData carries the SKU, price, title, description and other
	/// store details.
	/// </summary>
	public class ProductData
	{
	}

	public class PurchaseReceipt
	{
		public string ReceiptId { get; set; }
		public long CancelDate { get; set; }
		public long PurchaseDate { get; set; }
		public string Sku { get; set; }
		public string ProductType { get; set; }
	}

	public class GetUserDataResponse
	{
		public string RequestId { get; set; }
		public AmazonUserData AmazonUserData { get; set; }
		public string Status { get; set; }
	}

	public class GetProductDataResponse
	{
		public string RequestId { get; set; }
		public Dictionary<string, ProductData> ProductDataMap { get; set; }
		public List<string> UnavailableSkus { get; set; }
		public string Status { get; set; }
	}

	public class PurchaseResponse
	{
		public string RequestId { get; set; }
		public AmazonUserData AmazonUserData { get; set; }
		public PurchaseReceipt PurchaseReceipt { get; set; }
		public string Status { get; set; }
	}
}
