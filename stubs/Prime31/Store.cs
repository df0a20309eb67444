// Stand-in for the Google Play store behind Prime31's billing plugin: an in-memory catalogue and purchase record. A purchase is unpaid unless a test calls PayForNextPurchase.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Prime31
{
    /// <summary>
    /// Keeps an in-memory catalogue and purchase record that answers SKU lookups, owned-purchase
    /// queries and purchases with Google Play's billing response codes.
    /// </summary>
    public static class GooglePlayStoreStandIn
    {
        /// <summary>Google Play billing response codes.</summary>
        public const int UserCanceled = 1, BillingUnavailable = 3, ItemAlreadyOwned = 7;

        internal static bool LoggingEnabled;
        internal static bool AutoVerifySignatures = true;
        internal static string PublicKey;

        private static readonly List<GoogleSkuInfo> catalogue = new List<GoogleSkuInfo>();
        private static readonly List<GooglePurchase> purchases = new List<GooglePurchase>();
        private static readonly HashSet<string> paid = new HashSet<string>();
        private static int orderCounter;

        /// <summary>The application's package name written into purchases.</summary>
        public static string PackageName = string.Empty;

        /// <summary>For tests only: the next purchase of productId gets paid.</summary>
        public static void PayForNextPurchase(string productId)
        {
            paid.Add(productId);
        }

        /// <summary>Empties the catalogue, the purchase record and any pending payments.</summary>
        public static void Reset()
        {
            catalogue.Clear();
            purchases.Clear();
            paid.Clear();
        }

        internal static List<GoogleSkuInfo> Find(string[] skus)
        {
            if (skus == null)
            {
                return new List<GoogleSkuInfo>();
            }
            return catalogue.Where(p => skus.Contains(p.productId)).ToList();
        }

        internal static List<GooglePurchase> OwnedPurchases()
        {
            return new List<GooglePurchase>(purchases);
        }

        internal static GooglePurchase Purchase(string sku, string developerPayload, out int response, out string error)
        {
            if (purchases.Any(p => p.productId == sku && p.purchaseState == GooglePurchase.GooglePurchaseState.Purchased))
            {
                response = ItemAlreadyOwned;
                error = "Item already owned";
                return null;
            }
            // Unlike Google Play, which asks the user, a purchase here fails as canceled unless
            // PayForNextPurchase queued that product, and each queued payment covers one purchase.
            if (!paid.Remove(sku))
            {
                response = UserCanceled;
                error = "User canceled";
                return null;
            }
            response = 0;
            error = null;
            orderCounter++;
            // The signature stays empty, whereas Google Play signs the purchase data.
            GooglePurchase purchase = new GooglePurchase
            {
                packageName = PackageName,
                orderId = "GPA.standin-" + orderCounter,
                productId = sku,
                developerPayload = developerPayload ?? string.Empty,
                type = "inapp",
                purchaseTime = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds,
                purchaseState = GooglePurchase.GooglePurchaseState.Purchased,
                purchaseToken = Guid.NewGuid().ToString("N"),
                signature = string.Empty
            };
            purchase.originalJson = Newtonsoft.Json.JsonConvert.SerializeObject(new Dictionary<string, object>
            {
                { "orderId", purchase.orderId },
                { "packageName", purchase.packageName },
                { "productId", purchase.productId },
                { "purchaseTime", purchase.purchaseTime },
                { "purchaseState", (int)purchase.purchaseState },
                { "developerPayload", purchase.developerPayload },
                { "purchaseToken", purchase.purchaseToken }
            });
            purchases.Add(purchase);
            return purchase;
        }
    }
}
