/*
 * Runs in-app purchasing against Google Play and a game server. At Start it hooks the Google
 * billing events, initializes billing and, once the service layer is ready, fetches the server's
 * price list; the Google ids in that list become a store product query whose answer fills in store
 * prices and sets Inited. Buy first asks the server whether the purchase is possible, then either
 * resubmits an existing Google purchase or starts a new one; completed purchases become base64
 * receipts sent through FinishPurchase. Restore resubmits stored Google purchases and tracks the
 * outstanding ids in Restoring until every server reply arrives. Buy and Restore overwrite the
 * same callback fields, so each server reply reports through whichever callbacks are current.
 */
using Galmetec.ServerEngine.Client.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using Assets._GUI._Daikon.Menu.Shop;
using Assets;
using Assets._GUI;
using Assets._Manager;
using Assets._GUI._Daikon.Popup;
using _GUI._Daikon.Popup;
public class InAppPurchaseManager : PersistentSingleton<InAppPurchaseManager>
{
    #region Inspector
    #endregion

    #region Constants


    #endregion

    #region Services
    #endregion
    #region Variables
    /// <summary>
    /// Set from the server reply in OnGetNextPageProductId, and GotNextPageProductId fires
    /// afterwards; it stays empty until the first successful reply.
    /// </summary>
    public string nextPageProductId = string.Empty;

    /// <summary>
    /// Null until the first successful server price fetch, then replaced as a whole on each one;
    /// OnRequestProductData later writes store prices into the entries whose StoreID matches a
    /// store product id.
    /// </summary>
    List<ItemPrice> Prices;

    /// <summary>
    /// Raw server price list whose Google product ids make up the store query; RequestProductData
    /// calls Select on it, so it must be set before RefreshProductData is used.
    /// </summary>
    private List<ItemPriceDTO> Products;

    /// <summary>
    /// Receives the outstanding count and toRestoreCount after each restore reply while ids remain;
    /// it may be null and is checked before each call.
    /// </summary>
    Action<int, int> onRestoreUpdate;
    /// <summary>
    /// Shared restore session state: the isRestoring flag, the outstanding product ids,
    /// restoreHadErrors, and the counts that UpdateRestoreStatus reports.
    /// </summary>
    Assets._GUI._Daikon.Menu.Shop.RestoreState Restoring = new Assets._GUI._Daikon.Menu.Shop.RestoreState();

    /// <summary>
    /// Each successful store query appends one text line per returned product, so repeated
    /// refreshes add repeated lines.
    /// </summary>
    public List<string> DownloadedProducts = new List<string>();
    #endregion

    #region Properties
    public bool IsRestoringItems { get { return Restoring.isRestoring; } }
    /// <summary>
    /// Set only by billingNotSupportedEvent and not reset here; while it is true, RetryDownloading
    /// shows the update dialog or initializes billing again.
    /// </summary>
    public bool BillingNotSupported { get; private set; }

    private bool inited;
    /// <summary>
    /// The setter fires OnInAppManagerInited whenever true is assigned, including repeat
    /// assignments. Only a successful store query assigns true, so listeners run again after each
    /// successful RefreshProductData.
    /// </summary>
    public bool Inited
    {
        get
        {
            return inited;
        }

        private set
        {
            inited = value;
            if (inited)
            {
                OnInAppManagerInited();   
            }
        }
    }


    /// <summary>
    /// Starts true. RequestProductData writes false to the field, and OnRequestProductData restores
    /// true on both success and failure, so false means a store query is in progress.
    /// </summary>
    private bool refreshed = true;
    public bool Refreshed
    {
        get
        {
            return refreshed;
        }

        private set
        {
            refreshed = value;
            
        }
    }

    /// <summary>
    /// Depends only on the server list. It can be true before any store price has arrived.
    /// </summary>
    public bool IsReagentPricesDownloaded
    {
        get
        {
            return Prices != null && Prices.Count > 0;
        }
    }
    #region Iternal members

    /// <summary>
    /// These defaults only log the message. Start, Buy and Restore replace them.
    /// </summary>
    Action<object, string> onTransactionEnded = (o, s) => Debug.Log(s);
    Action<object, string> onRestoreEnded = (o, s) => Debug.Log(s);
    /// <summary>
    /// These three fields hold the arguments of the latest Buy. The IsPurchasePossible reply reads
    /// storeID, so a second Buy before that reply arrives changes which product it acts on.
    /// </summary>
    string storeID;
    ProductType itemType;
    string databaseID;

    #endregion

    #region events

    /// <summary>
    /// Incremented for each transaction end reported through the callback installed in Start. Each
    /// DelayedInventoryRefresh keeps its own value and gives up if a newer one exists.
    /// </summary>
    private int RefreshCounter;

    #endregion

    /// <summary>
    /// Starts as an empty delegate so the Inited setter can call it without a null check. Assigning
    /// null would make that setter throw.
    /// </summary>
    public Action OnInAppManagerInited = () => { };

    public string InventoryPageHardcodedID = "InventoryExpander";

    /// <summary>
    /// Invoked with the server list right after the store query is sent, so the store prices in
    /// Prices may not be filled yet.
    /// </summary>
    public static Action<List<ItemPriceDTO>> ProductsDownloaded;
    public static Action GotNextPageProductId;

    #endregion

    #region Unity callbacks
    /// <summary>
    /// The event handlers are attached before billing is initialized so that no early event is
    /// missed. Signature checking on the device is turned off; purchaseCompleteAwaitingVerification
    /// forwards purchase data and signature to the server instead.
    /// </summary>
    protected void Start()
    {
        GoogleIAB.enableLogging(true);
        // Until Buy or Restore replaces this callback, every transaction end schedules a delayed
        // profile refresh that carries a fresh counter value.
        onTransactionEnded = (o, s) =>
        {
            StartCoroutine(DelayedInventoryRefresh(o, s, ++RefreshCounter));
        };

        GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
        GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
        GoogleIABManager.purchaseSucceededEvent += androidPurchaseSucces;
        GoogleIABManager.purchaseFailedEvent += androidPurchaseFailed;
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerification;

        InitAndroid();

        GoogleIAB.setAutoVerifySignatures(false);

        StartCoroutine(GetProducts());
    }
    /// <summary>
    /// Time of the last retry-driven price fetch. RetryDownloading allows at most one fetch per 10
    /// seconds.
    /// </summary>
    private float lastPricesDownloadRequest;

    /// <summary>
    /// Set when the player presses either dialog button. After that, RetryDownloading initializes
    /// billing again instead of showing the dialog.
    /// </summary>
    private bool billingMessageDisplayed;

    private void InitAndroid()
    {
        Debug.Log("initing IAB");
        IAP.init("YOUR_GOOGLE_PLAY_LICENSE_KEY");
    }

    /// <summary>
    /// Only a non-null true outcome leads to a refresh, and a non-null o must be a bool for the
    /// cast to succeed. For example, if transactions end at 0s and 2s, they get counters 1 and 2;
    /// the first coroutine wakes at 5s, sees 2 and exits, and only the second refreshes at 7s.
    /// </summary>
    IEnumerator DelayedInventoryRefresh(object o, string s, int i)
    {
        Debug.Log(s);

        if (o == null || (bool)o == false)
        {
            yield break;
        }

        yield return new WaitForSeconds(5f);

        //If somebody is doing other transactions refresh will be delayed
        if (RefreshCounter != i)
        {
            yield break;
        }

        Debug.Log("Refreshing Heroes and Inventory");

        ServiceManager.OutGameUserProfile.RefreshHeroes();
        ServiceManager.OutGameUserProfile.Inventory.RefreshInventory(false, true);
    }

    /// <summary>
    /// The billing check and the price refetch are independent of each other, so a single call can
    /// show the dialog and also start a fetch.
    /// </summary>
    public void RetryDownloading()
    {

        if (BillingNotSupported)
        {
            if (!billingMessageDisplayed)
            {
                UIDialog.instance.Show(

                    LanguageManager.GetLocalizedString(LocalizationKey.SHOP_OUTDATED_PLAY_GAMES),
                    UIDialog.DialogType.OPEN_UPDATE_PLAY_GAMES,
                    new UIDialog.OnButtonClick[]
                    {
                        () =>
                        {
                            billingMessageDisplayed = true;
                        },
                        () =>
                        {
                            billingMessageDisplayed = true;
                            // Opens the Play Games store listing through the market URI scheme.
                            Application.OpenURL("market://details?id=com.google.android.play.games");
                        }
                    },
                    true);


            }
            else
            {
                InitAndroid();
            }
        }

        // The fetch also needs Inited to be false. For example, with the last request at 0, a call
        // at Time.time 3 does nothing, a call at 12 fetches and records 12, and the next fetch can
        // happen only after 22.
        if (!Inited && Time.time > lastPricesDownloadRequest + 10)
        {
            lastPricesDownloadRequest = Time.time;
            StartCoroutine(GetProducts());
        }
    }

    /// <summary>
    /// Waits one frame at a time until ServiceManager is initialized. In offline mode it only logs,
    /// so Prices stays as it was and Inited is not set by this call.
    /// </summary>
    IEnumerator GetProducts()
    {
        while (!ServiceManager.IsInited)
        {
            yield return null;
        }

        if (NetworkManager.isOfflineMode)
        {
            Debug.LogWarning("NetworkManager is offline so will not get prices");
        }
        else
        {
            ServiceManager.instance.GetPrices(OnGetProducts);
        }
    }

    /// <summary>
    /// A null result means failure and leaves Prices untouched. On success, Prices is rebuilt from
    /// the DTOs without store prices, and they come back only when the new store query answers.
    /// </summary>
    private void OnGetProducts(object obj, Galmetec.ServerEngine.Client.Threading.AsyncTask task)
    {
        if (obj == null)
        {
            Debug.LogWarning("OnGetProducts failed!");
            return;
        }

        Prices = new List<ItemPrice>();
        Products = (List<ItemPriceDTO>)obj;

        foreach (ItemPriceDTO product in Products)
        {
            ItemPrice prod = new ItemPrice(product.GameId, product.GooglePlayStoreProductId, product.ReagentsPrice);
            Prices.Add(prod);
        }

        RequestProductData();

        // Asks for the Google Play variant once the player is logged in.
        StartCoroutine(WaitForLogin(() => GetNextPageProductId(false)));

        if (ProductsDownloaded != null)
        {
            ProductsDownloaded(Products);
        }
    }

    /// <summary>
    /// Skipped while a store query is in progress. OnRequestProductData clears downloadingProducts
    /// when the answer arrives.
    /// </summary>
    public void RefreshProductData()
    {
        if (!downloadingProducts)
        {
            RequestProductData();
        }
    }

    bool downloadingProducts;

    private void RequestProductData()
    {
        downloadingProducts = true;
        refreshed = false;
        string[] stringsToGet = GetGoogleProducts(Products);
        IAP.requestProductData(stringsToGet, stringsToGet, OnRequestProductData);
    }

    /// <summary>
    /// true asks for the in-game store variant and false for Google Play. Both replies go to the
    /// same handler, so the last reply decides nextPageProductId.
    /// </summary>
    public void GetNextPageProductId(bool reagents)
    {
        if (reagents)
        {
            ServiceManager.instance.GetNextPageProductId(Store.InGameStore, OnGetNextPageProductId);
        }
        else
        {
            ServiceManager.instance.GetNextPageProductId(Store.GooglePlayStore, OnGetNextPageProductId);
        }
    }

    private void OnGetNextPageProductId(object obj, Galmetec.ServerEngine.Client.Threading.AsyncTask task)
    {
        if (obj == null)
        {
            Debug.LogWarning("OnGetNextPageProductId failed!");
            return;
        }

        nextPageProductId = obj.ToString();

        if(GotNextPageProductId != null)
        {
            GotNextPageProductId();
        }
    }
    private static string[] GetIOSProducts(List<ItemPriceDTO> products)
    {
        string[] strings = (products.Select(a => a.AppStoreProductId)).Where(a => a != null).ToArray();
        Debug.Log("Requesting IOS product data for: " + strings.Length + " products");
        return strings;
    }

    /// <summary>
    /// Entries without a Google Play id are dropped, so they are not sent to the store query and
    /// never receive a store price.
    /// </summary>
    private static string[] GetGoogleProducts(List<ItemPriceDTO> products)
    {
        string[] strings = (products.Select(a => a.GooglePlayStoreProductId)).Where(a => a != null).ToArray();
        Debug.Log("Requesting Google product data for: " + strings.Length + " products");
        return strings;
    }

    /// <summary>
    /// On failure (null), Refreshed is set but Inited is left unchanged. On success, Inited becomes
    /// true even if no product matched an entry in Prices.
    /// </summary>
    private void OnRequestProductData(List<IAPProduct> obj)
    {
        downloadingProducts = false;
        if (obj == null)
        {
            Debug.Log("Request products from store failed!");
            Refreshed = true;
            return;
        }
        Debug.Log("Got " + obj.Capacity + " products!");
        foreach (IAPProduct product in obj)
        {
            // If several entries share a store id, only the first one receives the store price.
            ItemPrice price = Prices.FirstOrDefault(a => a.StoreID == product.productId);
            if (price != null)
            {
                price.SetStorePrice(product.price, product.currencyCode, product.priceValue);
            }

            DownloadedProducts.Add(
                Time.time + " \tTitle " + product.title + " \tProductID " + product.productId + " \tPrice " +
                    product.price + "\tcurrencyCode: " + product.currencyCode + " \tDescription " + product.description);
        }
        Inited = true;
        Refreshed = true;
    }

    /// <summary>
    /// Because this is an iterator, the null check runs when StartCoroutine first steps it, not at
    /// the call. The method polls every 0.1s; if the player is already logged in, the task runs
    /// during that first step.
    /// </summary>
    IEnumerator WaitForLogin(Action task)
    {
        if(task == null)
            throw new ArgumentNullException("task");

        while (!PlayerAccount.IsLoggedIn)
        {
            yield return new WaitForSeconds(0.1f);
        }
        task();
    }

    /// <summary>
    /// Resets onRestoreEnded and stops any running restore, so replies to a restore started earlier
    /// no longer count toward it. Those replies are then reported through the callback given here.
    /// </summary>
    public void Buy(Action<object, string> callback, string storeId, string databaseID, ProductType itemType)
    {
        Debug.Log(Time.time + "storeID " + storeId + " dbid " + databaseID);
        this.storeID = storeId;
        this.onTransactionEnded = callback;
        this.onRestoreEnded = (o, s) => Debug.Log(s);
        this.databaseID = databaseID;
        this.itemType = itemType;
        Restoring.Stop();

        Debug.Log(Time.time + " Checking if purchase is possible");
        ServiceManager.instance.IsPurchasePossible(databaseID, itemType, Store.GooglePlayStore, IsPurchasePossibleCallback);
    }

    /// <summary>
    /// Restoring.Start must come before RestoreGoogleTransactions so that
    /// AddPurchaseToDatabaseCallback treats the replies as part of the restore.
    /// </summary>
    public void Restore(Action<object, string> callback, Action<int, int> updateRestoring)
    {
        this.onRestoreEnded = callback;
        this.onTransactionEnded = (o, s) => Debug.Log(s);
        this.onRestoreUpdate = updateRestoring;
        Restoring.Start();
        RestoreGoogleTransactions();
    }
    #region Store IAP

    void RestoreTransactionsCallback(string productId)
    {
        Debug.Log("Transaction restore callback: " + productId);
    }

    #endregion
    #region DB IAP

    /// <summary>
    /// The server returns an int that is cast to StartPurchaseMessage. Only
    /// START_TRANSACTION_SUCCESS continues the purchase. Already owning the product is reported
    /// with a true outcome, and every other refusal with null plus a localized message.
    /// </summary>
    void IsPurchasePossibleCallback(object obj, Galmetec.ServerEngine.Client.Threading.AsyncTask task)
    {
        if (obj == null)
        {
            Debug.LogError("Failed purchase.");
            onTransactionEnded(null, LanguageManager.GetLocalizedString(LocalizationKey.TRANSACTION_FAILED));
            return;
        }

        StartPurchaseMessage msg = (StartPurchaseMessage)(int)obj;

        Debug.Log(Time.time + "After IsPurchasePossible, state: " + msg);

        switch (msg)
        {
            case StartPurchaseMessage.START_TRANSACTION_SUCCESS:
                Debug.Log("StartPurchaseMessage.START_TRANSACTION_SUCCESS in DB, proceeding...");
                // If Google already lists this product as purchased or refunded, that receipt is
                // resubmitted instead of starting a new purchase. The inline purchase callback
                // ignores its result.
                if(!TryToRestoreGoogleTransaction(storeID))
                    IAP.purchaseNonconsumableProduct(storeID, (success, error) => { });
                break;
            case StartPurchaseMessage.INCORRECT_PRODUCT_TYPE:
                onTransactionEnded(null, LanguageManager.GetLocalizedString(LocalizationKey.PRODUCT_TYPE_IS_INCORRECT));
                break;
            case StartPurchaseMessage.INCORRECT_USER_ID:
                onTransactionEnded(null, LanguageManager.GetLocalizedString(LocalizationKey.TRANSACTION_FAILED_WRONG_USER));
                break;
            case StartPurchaseMessage.INSUFFICIENT_PLACE_IN_USER_INVENTORY:
                onTransactionEnded(null, LanguageManager.GetLocalizedString(LocalizationKey.NOT_ENOUGH_SPACE_INVENTORY));
                break;
            case StartPurchaseMessage.USER_ALREADY_OWNS_THAT_PRODUCT:
                onTransactionEnded(true, LanguageManager.GetLocalizedString(LocalizationKey.ALREADY_OWN_THIS_PRODUCT));
                break;
            case StartPurchaseMessage.USER_REACHED_MAX_PAGES_NUMBER:
                onTransactionEnded(null, LanguageManager.GetLocalizedString(LocalizationKey.YOU_HAVE_REACHED_MAX_INV));
                break;
            default:
                onTransactionEnded(null, LanguageManager.GetLocalizedString(LocalizationKey.UNEXPECTED_ERROR));
                break;
        }
    }

    private void billingSupportedEvent()
    {
        Debug.Log("Billing Supported event");
    }

    private void billingNotSupportedEvent(string obj)
    {
        Debug.LogError("Billing Not Supported event: " + obj);
        BillingNotSupported = true;
    }

    private void androidPurchaseSucces(GooglePurchase obj)
    {
        Debug.Log(Time.time + "IAB Purchase Success: " + obj.productId);
    }

    /// <summary>
    /// Keeps the text before the " (response: " marker, or the whole message if the marker is
    /// missing; for example, "Canceled (response: 1)" becomes "Canceled". responseId is not used.
    /// </summary>
    private void androidPurchaseFailed(string obj, int responseId)
    {
        string[] messages = obj.Split(new string[]{" (response: "}, StringSplitOptions.None);
        onTransactionEnded(null, messages[0]);
    }



    /// <summary>
    /// The receipt is the purchase JSON with the signature added, encoded as UTF-8 and then base64.
    /// The product id is read back from that same JSON before it is sent to the server.
    /// </summary>
    private void purchaseCompleteAwaitingVerification(string purchaseData, string signature)
    {
        StartCoroutine(WaitForLogin(() =>
        {
            Debug.Log(Time.time + "Google Purchase Awaiting: " + purchaseData);
            
            Debug.Log("purchase data " + purchaseData, this);
            Debug.Log("signature " + signature, this);

            StartCoroutine(WaitForLogin(() =>
            {
                Debug.Log(Time.time + "Google Purchase Awaiting");
                string purchaseDataWithSignatureJson = GetPurchaseDataWithSignatureJson(purchaseData, signature);
                Debug.Log("Json before base64: " + purchaseDataWithSignatureJson);
                string receiptToSendBase64 = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(purchaseDataWithSignatureJson));
                Debug.Log("Json after base64: " + receiptToSendBase64);
                AddPurchaseToDatabase(receiptToSendBase64, GetProductIDFromJson(purchaseDataWithSignatureJson), Store.GooglePlayStore);
            }));
        }));
    }

    /// <summary>
    /// The dictionary indexer throws KeyNotFoundException if the JSON has no productId key.
    /// </summary>
    private string GetProductIDFromJson(string json)
    {
        Dictionary<string, object> decode = Prime31.Json.decode<Dictionary<string, object>>(json, null);
        return decode["productId"].ToString();
    }

    /// <summary>
    /// Add throws ArgumentException if the purchase data already has a signature key. The final
    /// Replace strips every space, including any inside string values.
    /// </summary>
    private string GetPurchaseDataWithSignatureJson(string purchaseData, string signature)
    {
        Dictionary<string, object> google = Prime31.Json.decode<Dictionary<string, object>>(purchaseData, null);
        google.Add("signature", signature);

        StringBuilder sb = new StringBuilder(); // JSON string created here

        Galmetec.ServerEngine.Client.JsonFx.JsonWriterSettings sett = new Galmetec.ServerEngine.Client.JsonFx.JsonWriterSettings();
        sett.PrettyPrint = false;

        Galmetec.ServerEngine.Client.JsonFx.JsonWriter JsonWriter = new Galmetec.ServerEngine.Client.JsonFx.JsonWriter(sb);

        JsonWriter.Write(google);

        return sb.ToString().Replace(" ", string.Empty);
    }

    /// <summary>
    /// Purchases in the purchased or refunded state are resubmitted unless Restoring.Add returns
    /// false. A purchase whose JSON conversion throws is removed from the session again. If
    /// toRestoreCount is zero after the loop, the restore ends at once with the nothing-to-restore
    /// message.
    /// </summary>
    private void RestoreGoogleTransactions()
    {
        Debug.Log(Time.time + " Restoring Google transactions..");
        foreach (GooglePurchase purchase in IAP.androidPurchasedItems)
        {

            bool needToRestore =
                purchase.purchaseState == GooglePurchase.GooglePurchaseState.Purchased ||
                purchase.purchaseState == GooglePurchase.GooglePurchaseState.Refunded;

            if (needToRestore)
            {
                if (Restoring.Add(purchase.productId))
                {
                    try
                    {
                        string purchaseJson = GooglePurchaseToJson(purchase);
                        string receiptToSendBase64 = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(purchaseJson));
                        AddPurchaseToDatabase(receiptToSendBase64, purchase.productId, Store.GooglePlayStore);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(e.Message);
                        Debug.LogError("failed to covert transaction to json");
                        Debug.LogError(purchase.ToString());
                        Restoring.Remove(purchase.productId);
                    }

                }

            }
            else
            {
                Debug.Log("NOT restoring: " + purchase.productId + " - " + purchase.productId);
            }
        }

        if (Restoring.toRestoreCount == 0)
        {
            onRestoreEnded(true, LanguageManager.GetLocalizedString(LocalizationKey.NO_TRANSACTIONS_TO_RESTORE));
            Restoring.Stop();
        }
    }

    /// <summary>
    /// Returns false when Google has no matching purchase or its state is neither purchased nor
    /// refunded. Unlike the restore loop, this path does not track the id in Restoring and does not
    /// catch conversion errors.
    /// </summary>
    private bool TryToRestoreGoogleTransaction(string storeID)
    {
        GooglePurchase purchase = IAP.androidPurchasedItems.Find(item => item.productId == storeID);
        if (purchase == null)
            return false;

        bool needToRestore = (purchase.purchaseState == GooglePurchase.GooglePurchaseState.Purchased ||
                              purchase.purchaseState == GooglePurchase.GooglePurchaseState.Refunded);
        if (!needToRestore)
            return false;

        Debug.Log(Time.time + " Restoring Google transaction..");
        string purchaseJson = GooglePurchaseToJson(purchase);
        string receiptToSendBase64 = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(purchaseJson));
        AddPurchaseToDatabase(receiptToSendBase64, purchase.productId, Store.GooglePlayStore);
        return true;
    }

    /// <summary>
    /// Builds the same eight receipt fields from a stored purchase object and removes every space
    /// from the written JSON.
    /// </summary>
    public string GooglePurchaseToJson(GooglePurchase purchase)
    {
        Dictionary<string, object> google = new Dictionary<string, object>();

        google.Add("orderId", purchase.orderId);
        google.Add("packageName", purchase.packageName);
        google.Add("productId", purchase.productId);
        google.Add("purchaseTime", purchase.purchaseTime);
        google.Add("purchaseState", purchase.purchaseState);
        google.Add("developerPayload", purchase.developerPayload);
        google.Add("purchaseToken", purchase.purchaseToken);
        google.Add("signature", purchase.signature);

        StringBuilder sb = new StringBuilder(); // JSON string created here

        Galmetec.ServerEngine.Client.JsonFx.JsonWriterSettings sett = new Galmetec.ServerEngine.Client.JsonFx.JsonWriterSettings();
        sett.PrettyPrint = false;

        Galmetec.ServerEngine.Client.JsonFx.JsonWriter JsonWriter = new Galmetec.ServerEngine.Client.JsonFx.JsonWriter(sb);

        JsonWriter.Write(google);

        return sb.ToString().Replace(" ", string.Empty);
    }


    /// <summary>
    /// Both purchases and restores send their receipts here. The shared callback below handles the
    /// server reply for either flow.
    /// </summary>
    private void AddPurchaseToDatabase(string recipe, string productId, Store store)
    {
        Debug.Log(Time.time + " AddPurchaseToDatabase: " + productId);
        ServiceManager.instance.FinishPurchase(recipe, productId, store, AddPurchaseToDatabaseCallback);
    }

    /// <summary>
    /// A null reply reports failure and, during a restore, ends the whole restore at once even if
    /// other replies are still pending. Done and Restored report true with no message; every other
    /// status reports null with a localized message, and then the restore bookkeeping runs.
    /// </summary>
    private void AddPurchaseToDatabaseCallback(object obj, Galmetec.ServerEngine.Client.Threading.AsyncTask task)
    {
        if (obj == null)
        {
            Debug.LogError("Fatal error - Transaction is NULL!");
            onTransactionEnded(null, LanguageManager.GetLocalizedString(LocalizationKey.ERROR_FINISHING_TRANSACTION));
            if (Restoring.isRestoring)
            {
                onRestoreEnded(true, LanguageManager.GetLocalizedString(LocalizationKey.TRANSACTION_RECOVERY_FAILED));
                Restoring.Stop();
            }
            return;
        }

        ShopProduct shopProduct = (ShopProduct)obj;
        switch (shopProduct.Status)
        {
            case StatusType.Done:
                onTransactionEnded(true, null);
                break;
            case StatusType.Restored:
                onTransactionEnded(true, null);
                break;
            case StatusType.Start:
                onTransactionEnded(null, LanguageManager.GetLocalizedString(LocalizationKey.TRANSACTION_AWAITING_CONFIRMATION));
                break;
            case StatusType.FailedPayment:
                onTransactionEnded(null, LanguageManager.GetLocalizedString(LocalizationKey.PAYMENT_VERIFICATION_FAILED));
                break;
            case StatusType.FailedInsert:
                onTransactionEnded(null, LanguageManager.GetLocalizedString(LocalizationKey.ERROR_FINISHING_TRANSACTION));
                break;
            case StatusType.Pending:
                onTransactionEnded(null, LanguageManager.GetLocalizedString(LocalizationKey.CANT_CONNECT_TO_DB));
                break;
            default:
                onTransactionEnded(null, LanguageManager.GetLocalizedString(LocalizationKey.ERROR_FINISHING_TRANSACTION));
                break;
        }

        Debug.Log(Time.time + " Purchased product: " + shopProduct.ReceiptProductId + ", PurchaseId: " + shopProduct.PurchaseId + ", status: " + shopProduct.Status);

        UpdateRestoreStatus(shopProduct);
    }

    /// <summary>
    /// Returns immediately outside a restore. Ids are removed by ReceiptProductId, which has to
    /// match the productId added in RestoreGoogleTransactions. For example, with three ids
    /// outstanding, the first two replies call onRestoreUpdate with Count 2 and then 1 together
    /// with toRestoreCount, and the third ends the restore.
    /// </summary>
    private void UpdateRestoreStatus(ShopProduct shopProduct)
    {
        if (!Restoring.isRestoring)
            return;
        if (shopProduct == null)
        {
            Debug.LogError("Fatal restore error - Transaction is NULL!");
            return;
        }


        // Any status other than Done or Restored marks the restore as failed, but the remaining
        // replies are still processed.
        if (shopProduct.Status != StatusType.Done && shopProduct.Status != StatusType.Restored)
        {
            Restoring.restoreHadErrors = true;
        }

        string transactionId = shopProduct.ReceiptProductId;
        Restoring.Remove(transactionId);

        if (Restoring.Count == 0)
        {
            onRestoreEnded(true, Restoring.restoreHadErrors ? LanguageManager.GetLocalizedString(LocalizationKey.TRANSACTION_RECOVERY_FAILED) : null);
            Restoring.Stop();
        }
        else
        {
            if (onRestoreUpdate != null)
            {
                onRestoreUpdate(Restoring.Count, Restoring.toRestoreCount);
            }
        }
    }

    #endregion

    #region Prices
    /// <summary>
    /// FirstOrDefault returns null when no entry matches and throws when Prices is null; both cases
    /// are caught here, and the same pattern in the getters below gives an empty string.
    /// </summary>
    public string GetCurrency(string ProductGameID)
    {
        try
        {
            return Prices.FirstOrDefault(a => a.GameID == ProductGameID).Currency;
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }

    public string GetPrice(string ProductGameID)
    {
        try
        {
            return Prices.FirstOrDefault(a => a.GameID == ProductGameID).GetFullPrice();
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }

    public string GetPriceByStoreID(string StoreID)
    {
        try
        {
            return Prices.FirstOrDefault(a => a.StoreID == StoreID).GetFullPrice();
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }
    public string GetProductID(string ProductGameID)
    {
        try
        {
            return Prices.FirstOrDefault(a => a.GameID == ProductGameID).StoreID;
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }
    public string GetReagents(string ProductGameID)
    {
        try
        {
            // A null id returns an empty string directly rather than searching for an entry whose
            // GameID is null.
            if (ProductGameID == null)
                return string.Empty;

            return Prices.FirstOrDefault(a => a.GameID == ProductGameID).Reagents;
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }
    #endregion
    #endregion

    #region Events

    #endregion

    #region Coroutines and Methods
    /// <summary>
    /// Waits 2 seconds, reports the unsupported platform to both the transaction and restore
    /// callbacks, and then ends any restore session.
    /// </summary>
    private IEnumerator NotSupportedPlatform()
    {
        yield return new WaitForSeconds(2f);
        onTransactionEnded(null, LanguageManager.GetLocalizedString(LocalizationKey.NOT_SUPPORTED_PLATFORM));
        onRestoreEnded(null, LanguageManager.GetLocalizedString(LocalizationKey.NOT_SUPPORTED_PLATFORM));
        Restoring.Stop();
    }

    private IEnumerator NotImplementedPlatform()
    {
        yield return new WaitForSeconds(2f);
        onTransactionEnded(null, LanguageManager.GetLocalizedString(LocalizationKey.NOT_IMPLEMENTED_PLATFORM));
        onRestoreEnded(null, LanguageManager.GetLocalizedString(LocalizationKey.NOT_IMPLEMENTED_PLATFORM));

        Restoring.Stop();
    }

    #endregion


}
