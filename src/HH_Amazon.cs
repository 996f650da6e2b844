/*
 * Wraps the Amazon in-app purchasing service behind static calls and C# callbacks. Init registers
 * three response listeners and then asks for user data, and the user-data response raises
 * OnInitDone. RequestProducts and Purchase send requests whose answers arrive later in the
 * matching listener. Purchase records the requested SKU in lastItemSku, and a successful purchase
 * response raises OnPurchased with that SKU. Deinit removes the same three listeners that Init
 * added.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using com.amazon.device.iap.cpt;

public static class HH_Amazon
{
    public static Action OnInitDone;

    public delegate void PurchaseDelegate(string id);

    public static event PurchaseDelegate OnPurchased;

    /// <summary>
    /// Holds the SKU of the latest Purchase call. The success callback reports this value rather
    /// than the SKU in the receipt, so a second Purchase before the first answer arrives changes
    /// what is reported.
    /// </summary>
    static string lastItemSku = string.Empty;

    public static IAmazonIapV2 iapService
    {
        get
        {
            return AmazonIapV2Impl.Instance;
        }
    }

    public static void Init()
    {
        // The listeners are registered before GetUserData is called, so the user-data response has
        // a handler when it comes back.
        iapService.AddGetUserDataResponseListener(onGetUserDataResponse);
        iapService.AddGetProductDataResponseListener(onGetProductDataResponse);
        iapService.AddPurchaseResponseListener(onPurchaseResponse);

        // query for userId & marketPlace
        iapService.GetUserData();
    }

    private static void onGetUserDataResponse(GetUserDataResponse args)
    {    
        string requestId = args.RequestId;
        string userId = args.AmazonUserData.UserId;
        string marketPlace = args.AmazonUserData.Marketplace;
        string status = args.Status;

        Debug.Log("Amazon.onGetUserDataResponse; " + requestId + " | " + userId + " | " + marketPlace + " | " + status);

        // Fires whatever the status is, so a failed user-data lookup still counts as init done.
        if (OnInitDone != null) OnInitDone();
    }

    public static void RequestProducts(string[] skusArray)
    {
        var requestIAPItemsSKU = new SkusInput();
        // ToList throws ArgumentNullException when skusArray is null.
        requestIAPItemsSKU.Skus = skusArray.ToList();
        iapService.GetProductData(requestIAPItemsSKU);
    }

    private static void onGetProductDataResponse(GetProductDataResponse args)
    {
        string requestId = args.RequestId;
        Dictionary<string, ProductData> map = args.ProductDataMap;
        List<string> unavailableSkus = args.UnavailableSkus;
        string status = args.Status;

        // Product data is only logged here. Prices and unavailable SKUs are not passed on to the
        // rest of the game.
        Debug.Log("Amazon.onGetProductDataResponse; status: " + status + "; count: " + map.Count);
    }
    
    public static void Purchase(string skuStr)
    {
        lastItemSku = skuStr;
        var requestIAPItemPurchase = new SkuInput();
        requestIAPItemPurchase.Sku = skuStr;
        iapService.Purchase(requestIAPItemPurchase);
    }

    private static void onPurchaseResponse(PurchaseResponse args)
    {
        string requestId = args.RequestId;
        string userId = args.AmazonUserData.UserId;
        string marketPlace = args.AmazonUserData.Marketplace;
        string receiptId = args.PurchaseReceipt.ReceiptId;
        long cancelDate = args.PurchaseReceipt.CancelDate;
        long purchaseDate = args.PurchaseReceipt.PurchaseDate;
        string sku = args.PurchaseReceipt.Sku;
        string productType = args.PurchaseReceipt.ProductType; // raw string (ie, not indexed like string[] itemType)
        string status = args.Status; // e.g. "FAILED"

        Debug.Log("Amazon.onPurchaseResponse; status: " + status + "; receiptId: " + receiptId + "; sku: " + sku);

        // This is an exact, case-sensitive string match. Any other status, such as "FAILED",
        // raises no event.
        var isSuccess = (status == "SUCCESSFUL");
        if (isSuccess && OnPurchased != null) OnPurchased(lastItemSku);
    }

    public static void Deinit()
    {
        // Removes the same delegates Init added, so calling Init again after Deinit does not
        // register duplicate handlers.
        iapService.RemoveGetUserDataResponseListener(onGetUserDataResponse);
        iapService.RemoveGetProductDataResponseListener(onGetProductDataResponse);
        iapService.RemovePurchaseResponseListener(onPurchaseResponse);
    }
}
