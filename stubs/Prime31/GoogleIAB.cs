// Stand-in for Prime31's Google Play In-App Billing plugin (GoogleIAB, GoogleIABManager, GooglePurchase, GoogleSkuInfo): talks to the in-memory store of GooglePlayStoreStandIn, where a purchase stays unpaid unless a test pays for it.
using System;
using System.Collections.Generic;
using Prime31;

public class GooglePurchase
{
    public enum GooglePurchaseState
    {
        Purchased,
        Canceled,
        Refunded
    }

    public string packageName;
    public string orderId;
    public string productId;
    public string developerPayload;
    public string type;
    public long purchaseTime;
    public GooglePurchaseState purchaseState;
    public string purchaseToken;
    public string signature;
    public string originalJson;

    public override string ToString()
    {
        return string.Format("<GooglePurchase> packageName: {0}, orderId: {1}, productId: {2}, developerPayload: {3}, purchaseToken: {4}, purchaseState: {5}, signature: {6}, type: {7}",
            packageName, orderId, productId, developerPayload, purchaseToken, purchaseState, signature, type);
    }
}

public class GoogleSkuInfo
{
    public string title;
    public string price;
    public string type;
    public string description;
    public string productId;
    public string priceCurrencyCode;
    public long priceAmountMicros;

    public override string ToString()
    {
        return string.Format("<GoogleSkuInfo> title: {0}, price: {1}, type: {2}, description: {3}, productId: {4}, priceCurrencyCode: {5}",
            title, price, type, description, productId, priceCurrencyCode);
    }
}

/// <summary>
/// Each event here fires at once, inside the GoogleIAB call that caused it, and nothing in this
/// stub ever raises billingNotSupportedEvent. In Prime31's plugin, GoogleIABManager is a
/// MonoBehaviour whose events arrive later, as callbacks from the native billing service.
/// </summary>
public static class GoogleIABManager
{
    public static event Action billingSupportedEvent;
    public static event Action<string> billingNotSupportedEvent;
    public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
    public static event Action<string> queryInventoryFailedEvent;
    public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
    public static event Action<GooglePurchase> purchaseSucceededEvent;
    public static event Action<string, int> purchaseFailedEvent;

    internal static void OnBillingSupported()
    {
        if (billingSupportedEvent != null)
        {
            billingSupportedEvent();
        }
    }

    internal static void OnQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
    {
        if (queryInventorySucceededEvent != null)
        {
            queryInventorySucceededEvent(purchases, skus);
        }
    }

    internal static void OnQueryInventoryFailed(string error)
    {
        if (queryInventoryFailedEvent != null)
        {
            queryInventoryFailedEvent(error);
        }
    }

    internal static void OnPurchaseSucceeded(GooglePurchase purchase)
    {
        if (purchaseCompleteAwaitingVerificationEvent != null)
        {
            purchaseCompleteAwaitingVerificationEvent(purchase.originalJson, purchase.signature);
        }
        if (purchaseSucceededEvent != null)
        {
            purchaseSucceededEvent(purchase);
        }
    }

    internal static void OnPurchaseFailed(string error, int response)
    {
        if (purchaseFailedEvent != null)
        {
            purchaseFailedEvent(error, response);
        }
    }
}

public static class GoogleIAB
{
    private static bool initialized;

    public static void enableLogging(bool shouldEnable)
    {
        GooglePlayStoreStandIn.LoggingEnabled = shouldEnable;
    }

    public static void setAutoVerifySignatures(bool shouldVerify)
    {
        GooglePlayStoreStandIn.AutoVerifySignatures = shouldVerify;
    }

    /// <summary>Binds to the store; billingSupportedEvent follows.</summary>
    public static void init(string publicKey)
    {
        initialized = true;
        GooglePlayStoreStandIn.PublicKey = publicKey;
        GoogleIABManager.OnBillingSupported();
    }

    /// <summary>Answers with the owned purchases and the store's entries for the given skus.</summary>
    public static void queryInventory(string[] skus)
    {
        if (!initialized)
        {
            GoogleIABManager.OnQueryInventoryFailed("Billing service is not bound. Call init first.");
            return;
        }
        GoogleIABManager.OnQueryInventorySucceeded(GooglePlayStoreStandIn.OwnedPurchases(), GooglePlayStoreStandIn.Find(skus));
    }

    public static void purchaseProduct(string sku)
    {
        purchaseProduct(sku, string.Empty);
    }

    /// <summary>
    /// Starts a purchase. Unless a test has paid for this sku, the buyer does not pay and
    /// purchaseFailedEvent reports it.
    /// </summary>
    public static void purchaseProduct(string sku, string developerPayload)
    {
        if (!initialized)
        {
            GoogleIABManager.OnPurchaseFailed("Billing service is not bound (response: " + GooglePlayStoreStandIn.BillingUnavailable + ")", GooglePlayStoreStandIn.BillingUnavailable);
            return;
        }
        int response;
        string error;
        GooglePurchase purchase = GooglePlayStoreStandIn.Purchase(sku, developerPayload, out response, out error);
        if (purchase == null)
        {
            GoogleIABManager.OnPurchaseFailed(error + " (response: " + response + ")", response);
            return;
        }
        GoogleIABManager.OnPurchaseSucceeded(purchase);
    }
}
