// Stand-in for Prime31's cross-platform IAP wrapper (IAP, IAPProduct), on its Android path: GoogleIAB underneath.
using System;
using System.Collections.Generic;

public class IAPProduct
{
    public string productId;
    public string title;
    public string price;
    public string description;
    public string currencySymbol;
    public string currencyCode;
    public double priceValue;

    public IAPProduct()
    {
    }

    public IAPProduct(GoogleSkuInfo skuInfo)
    {
        productId = skuInfo.productId;
        title = skuInfo.title;
        price = skuInfo.price;
        description = skuInfo.description;
        currencyCode = skuInfo.priceCurrencyCode;
        priceValue = skuInfo.priceAmountMicros / 1000000.0;
    }

    public override string ToString()
    {
        return string.Format("<IAPProduct> productId: {0}, title: {1}, price: {2}, description: {3}", productId, title, price, description);
    }
}

public static class IAP
{
    /// <summary>The purchases the last product request found owned.</summary>
    public static List<GooglePurchase> androidPurchasedItems = new List<GooglePurchase>();

    public static void init(string androidPublicKey)
    {
        GoogleIAB.init(androidPublicKey);
    }

    /// <summary>Calls completionHandler with the store's products for androidProductIdentifiers, or with null if the query fails.</summary>
    public static void requestProductData(string[] iosProductIdentifiers, string[] androidProductIdentifiers, Action<List<IAPProduct>> completionHandler)
    {
        // iosProductIdentifiers is ignored here. This stub's GoogleIAB answers inside
        // queryInventory, so both handlers below must be attached before that call or the result
        // is missed.
        Action<List<GooglePurchase>, List<GoogleSkuInfo>> succeeded = null;
        Action<string> failed = null;
        succeeded = (purchases, skus) =>
        {
            GoogleIABManager.queryInventorySucceededEvent -= succeeded;
            GoogleIABManager.queryInventoryFailedEvent -= failed;
            androidPurchasedItems = purchases;
            List<IAPProduct> products = new List<IAPProduct>();
            foreach (GoogleSkuInfo sku in skus)
            {
                products.Add(new IAPProduct(sku));
            }
            if (completionHandler != null)
            {
                completionHandler(products);
            }
        };
        failed = error =>
        {
            GoogleIABManager.queryInventorySucceededEvent -= succeeded;
            GoogleIABManager.queryInventoryFailedEvent -= failed;
            if (completionHandler != null)
            {
                completionHandler(null);
            }
        };
        GoogleIABManager.queryInventorySucceededEvent += succeeded;
        GoogleIABManager.queryInventoryFailedEvent += failed;
        GoogleIAB.queryInventory(androidProductIdentifiers);
    }

    public static void purchaseNonconsumableProduct(string productId, Action<bool, string> completionHandler)
    {
        Purchase(productId, completionHandler);
    }

    private static void Purchase(string productId, Action<bool, string> completionHandler)
    {
        Action<GooglePurchase> succeeded = null;
        Action<string, int> failed = null;
        succeeded = purchase =>
        {
            GoogleIABManager.purchaseSucceededEvent -= succeeded;
            GoogleIABManager.purchaseFailedEvent -= failed;
            if (completionHandler != null)
            {
                completionHandler(true, null);
            }
        };
        failed = (error, response) =>
        {
            GoogleIABManager.purchaseSucceededEvent -= succeeded;
            GoogleIABManager.purchaseFailedEvent -= failed;
            if (completionHandler != null)
            {
                completionHandler(false, error);
            }
        };
        GoogleIABManager.purchaseSucceededEvent += succeeded;
        GoogleIABManager.purchaseFailedEvent += failed;
        GoogleIAB.purchaseProduct(productId);
    }
}
