/*
 * Drives a shop page where one product can be bought with real money or with reagents, the in-game
 * currency. Awake shows loading spinners until store and reagent prices arrive, and the download
 * callbacks then fill the two pay buttons through SetPrices and SetButtonState. A button click
 * opens a confirmation dialog. Accepting it records the purchase info and starts either an in-app
 * purchase or a server reagent purchase, both reporting to ShowPurchaseResultDialog. The success
 * hooks mark restored purchases, and SendAnalytics runs when purchasing ends and reports only new,
 * successful purchases. Subclasses decide whether prices or the owned state are shown.
 */
using System;
using System.Collections.Generic;
using _GUI._Daikon.Menu;
using _GUI._Daikon.Menu.Champion;
using _GUI._Daikon.Popup;
using Assets._GUI._Daikon.Menu.Shop.Interfaces;
using Assets._GUI._Daikon.Menu.Shop.Utilities;
using Assets._Manager;
using Galmetec.ServerEngine.Client.Model;
using Galmetec.ServerEngine.Client.Threading;
using UnityEngine;

namespace Assets._GUI._Daikon.Menu.Shop.Page
{
    public abstract class PageBuy : PageOneButton
    {
        public dfButton PayCash;
        public dfButton PayGame;
        public dfControl Owned;
        public GameObject PreloaderCircleRealMoney;
        public GameObject PreloaderCircleReagents;
        /// <summary>
        /// Rich-text sprite markup that is appended after reagent amounts in labels and dialogs.
        /// </summary>
        private static string SpriteIngameCurrency = "[sprite \"ingame-currency\"]";

        /// <summary>
        /// Subclasses set this before any purchase starts, because it is sent with both purchase
        /// requests and written into lastBuyInfo.
        /// </summary>
        protected ProductType purchaseItemType;
        private UIShopMenu _shopMenu;

        /// <summary>
        /// Parsed from the reagent price in SetButtonState. The reagent check, the reagent
        /// confirmation text and the header deduction after a successful purchase all read it, so
        /// it holds the last price that was shown.
        /// </summary>
        protected int GameCost;
        /// <summary>
        /// Static, so every buy page shares it and the latest started purchase overwrites it.
        /// </summary>
        protected static string lastBuyInfo;
        protected bool lastBoughtByCash;
        /// <summary>
        /// Set when the success message equals the localized already-owned text, and used to stop
        /// analytics for restored purchases.
        /// </summary>
        protected bool purchaseRestored;
        private string questionMark = "?";
        private string questionMarkSpain = "¿";

        public static ShopOnBuy onBoughtByCash;
        public static ShopOnBuy onBoughtByReagents;


        /// <summary>
        /// Created with a null product in Awake and switched later with ChangeProduct, so it is
        /// never null after Awake.
        /// </summary>
        public OutGameShopProduct CurrentProduct { get; protected set; }

        protected UIShopMenu shopMenu
        {
            // Found on first use by walking up the control's parents, then cached.
            get { return _shopMenu ?? (_shopMenu = GetShopMenu(GetComponent<dfControl>())); }
        }

        protected abstract void ShowOwned();
        protected abstract bool ShouldShowPrices();

        /// <summary>
        /// Each check either hides its spinner at once or subscribes a callback that hides it once
        /// the prices arrive.
        /// </summary>
        protected virtual void Awake()
        {
            CheckPreloadersRealMoney();
            CheckPreloadersReagents();
            CurrentProduct = new OutGameShopProduct(null);
        }

        protected override void Start()
        {
            base.Start();
            // These handlers are removed in OnDestroy, so each Start subscription has a matching
            // removal.
            PurchasingStarted += ShowPurchasing;
            PurchasingEnded += SendAnalytics;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Removed whether or not it was added, which is harmless for a static event. The
            // instance event is only touched when the manager still exists.
            InAppPurchaseManager.ProductsDownloaded -= DownloadedReagentPirces;
            if (InAppPurchaseManager.instance != null)
            {
                InAppPurchaseManager.instance.OnInAppManagerInited -= DownloadedIStorePirces;
            }
            PurchasingStarted -= ShowPurchasing;
            PurchasingEnded -= SendAnalytics;
        }

        private void CheckPreloadersReagents()
        {
            if (InAppPurchaseManager.instance.IsReagentPricesDownloaded || NetworkManager.isOfflineMode)
            {
                DisplayReagentsPreloader(false);
            }
            else
            {
                DisplayReagentsPreloader(true);
                InAppPurchaseManager.ProductsDownloaded += DownloadedReagentPirces;
            }
        }

        private void CheckPreloadersRealMoney()
        {
            if (InAppPurchaseManager.instance.Inited || NetworkManager.isOfflineMode)
            {
                DisplayRealMoneyPreloader(false);
            }
            else
            {
                DisplayRealMoneyPreloader(true);
                InAppPurchaseManager.instance.OnInAppManagerInited += DownloadedIStorePirces;
            }
        }

        /// <summary>
        /// An empty or null price list leaves the spinner visible. The labels are only refreshed
        /// while the page is visible.
        /// </summary>
        private void DownloadedReagentPirces(List<ItemPriceDTO> obj)
        {
            if (obj != null && obj.Count > 0)
            {
                DisplayReagentsPreloader(false);
            }
            if (!Control.IsVisible) return;
            SetPrices();
        }

        private void DownloadedIStorePirces()
        {
            DisplayRealMoneyPreloader(false);
            if (!Control.IsVisible) return;
            SetPrices();
        }

        /// <summary>
        /// Offline mode always hides the spinner. Otherwise a service crash keeps it spinning even
        /// after prices arrive, unless billing is not supported at all.
        /// </summary>
        protected void DisplayRealMoneyPreloader(bool display)
        {
            if (PreloaderCircleRealMoney != null)
            {
                if (NetworkManager.isOfflineMode)
                {
                    PreloaderCircleRealMoney.SetActive(false);
                }
                else
                {
                    PreloaderCircleRealMoney.SetActive((ServiceManager.ServiceCrash || display) && !InAppPurchaseManager.instance.BillingNotSupported);
                }
            }
        }

        protected void DisplayReagentsPreloader(bool display)
        {
            if (PreloaderCircleReagents != null)
            {
                if (NetworkManager.isOfflineMode)
                {
                    PreloaderCircleReagents.SetActive(false);
                }
                else
                {
                    PreloaderCircleReagents.SetActive(ServiceManager.ServiceCrash || display);
                }
            }
        }

        /// <summary>
        /// ShouldShowPrices decides between the two pay buttons and the owned marker, which
        /// ShowOwned handles in subclasses.
        /// </summary>
        protected void SetPrices()
        {
            if (ShouldShowPrices())
            {
                PayCash.Show();
                PayGame.Show();
                var cash = CurrentProduct.Price;
                var game = CurrentProduct.Reagents;
                Owned.Hide();
                SetButtonState(cash, game);
            }
            else
            {
                ShowOwned();
            }
        }

        /// <summary>
        /// An empty string marks a price that is not available. For real money, a manager that is
        /// ready, that has no billing or that is offline disables the button; otherwise the button
        /// stays enabled but not interactive while the store loads. For reagents, a price of "150"
        /// sets GameCost to 150 and the label to "150", the currency sprite markup and a space.
        /// </summary>
        protected void SetButtonState(string cash, string game)
        {
            if (cash == string.Empty || NetworkManager.isOfflineMode)
            {
                PayCash.GetComponentInChildren<dfLabel>().Text = string.Empty;
                if (InAppPurchaseManager.instance.Inited ||
                    InAppPurchaseManager.instance.BillingNotSupported ||
                    NetworkManager.isOfflineMode)
                {
                    PayCash.Disable();
                }
                else
                {
                    PayCash.IsInteractive = false;
                }
            }
            else
            {
                PayCash.Enable();
                PayCash.IsInteractive = true;
                PayCash.GetComponentInChildren<dfLabel>().Text = cash;
                PayCash.GetComponentInChildren<dfLabel>().PerformLayout();
            }

            if (game == string.Empty || NetworkManager.isOfflineMode)
            {
                PayGame.Disable();
                PayGame.GetComponentInChildren<dfLabel>().Text = string.Empty;
            }
            else
            {
                PayGame.Enable();
                // Throws if the reagent price string is not an integer.
                GameCost = Convert.ToInt32(game);
                PayGame.GetComponentInChildren<dfLabel>().Text = game + " " + SpriteIngameCurrency + " ";
                PayGame.GetComponentInChildren<dfLabel>().PerformLayout();
            }
        }
        public virtual void SecondButton_Click(dfControl control, dfMouseEventArgs mouseEvent)
        {
            ShowDialogBuyGame(CurrentProduct.GameID, CurrentProduct.Name);
        }

        public override void FirstButton_Click(dfControl control, dfMouseEventArgs mouseEvent)
        {
            ShowDialogBuyCash(CurrentProduct.GameID, CurrentProduct.Name);
        }

        /// <summary>
        /// The dialog's first button does nothing and the second confirms, so button order matters
        /// here.
        /// </summary>
        protected void ShowDialogBuyCash(string ItemId, string displayName)
        {
            UIDialog.instance.Show(
                PurchaseCashMessage(displayName),
                UIDialog.DialogType.PURCHASE,
                new UIDialog.OnButtonClick[]
                    {
                        delegate { },
                        delegate { OnAcceptBuyCash(ItemId); }
                    },
                true);
        }

        protected void ShowDialogBuyGame(string ItemId, string displayName)
        {
            // If the player cannot pay in reagents, a different dialog is shown and the
            // confirmation is skipped.
            if (PayIfNoReagents(ItemId, displayName))
                return;

            UIDialog.instance.Show(
                PurchaseGameMessage(displayName),
                UIDialog.DialogType.PURCHASE,
                new UIDialog.OnButtonClick[]
                    {
                        delegate { },
                        delegate { OnAcceptBuyGame(ItemId); }
                    },
                true);
        }

        protected virtual void OnAcceptBuyCash(string ItemId)
        {
            lastBoughtByCash = true;
            StartBuying(ItemId, true);
        }

        protected virtual void OnAcceptBuyGame(string ItemId)
        {
            lastBoughtByCash = false;
            StartBuying(ItemId, false);
        }

        /// <summary>
        /// lastBuyInfo is "&lt;type&gt;:&lt;id&gt;", for example "Skin:" followed by the item id.
        /// PurchasingStarted fires right after the request is sent, which opens the loading dialog.
        /// </summary>
        private void StartBuying(string ItemId, bool cashTransaction)
        {
            lastBuyInfo = purchaseItemType + ":" + ItemId;
            if (cashTransaction)
            {
                InAppPurchaseManager.instance.Buy(ShowPurchaseResultDialog, CurrentProduct.GameID, ItemId, purchaseItemType);
            }
            else
            {
                ServiceManager.instance.GetForReagents(ItemId, purchaseItemType, ShowPurchaseResultDialog);
            }
            PurchasingStarted();
        }

        /// <summary>
        /// Builds the reagent confirmation question in three word orders. Spanish wraps it in
        /// inverted and normal question marks, German puts the purchase verb last, and all other
        /// languages use purchase, name, "for", cost and "?".
        /// </summary>
        protected string PurchaseGameMessage(string displayName)
        {
            if (LanguageManager.instance.LanguageCode == dfLanguageCode.ES)
            {
                return questionMarkSpain
                    + LanguageManager.GetLocalizedString(LocalizationKey.SHOP_PURCHASE) + " "
                    + displayName + " "
                    + LanguageManager.GetLocalizedString(LocalizationKey.SHOP_FOR) + " "
                    + GameCost + SpriteIngameCurrency
                    + questionMark;
            }
            if (LanguageManager.instance.LanguageCode == dfLanguageCode.DE)
            {
                return displayName + " "
                    + LanguageManager.GetLocalizedString(LocalizationKey.SHOP_FOR) + " "
                    + GameCost + SpriteIngameCurrency + " "
                    + LanguageManager.GetLocalizedString(LocalizationKey.SHOP_PURCHASE)
                    + questionMark;
            }

            return LanguageManager.GetLocalizedString(LocalizationKey.SHOP_PURCHASE) + " "
                + displayName + " "
                + LanguageManager.GetLocalizedString(LocalizationKey.SHOP_FOR) + " "
                + GameCost + SpriteIngameCurrency
                + questionMark;
        }

        /// <summary>
        /// Same structure as PurchaseGameMessage, but the price is taken from the text already on
        /// the cash button.
        /// </summary>
        protected string PurchaseCashMessage(string displayName)
        {
            if (LanguageManager.instance.LanguageCode == dfLanguageCode.ES)
            {
                return questionMarkSpain +
                    LanguageManager.GetLocalizedString(LocalizationKey.SHOP_PURCHASE) + " "
                    + displayName + " "
                    + LanguageManager.GetLocalizedString(LocalizationKey.SHOP_FOR) + " "
                    + PayCash.GetComponentInChildren<dfLabel>().Text
                    + questionMark;
            }
            if (LanguageManager.instance.LanguageCode == dfLanguageCode.DE)
            {
                return displayName + " "
                    + LanguageManager.GetLocalizedString(LocalizationKey.SHOP_FOR) + " "
                    + PayCash.GetComponentInChildren<dfLabel>().Text + " "
                    + LanguageManager.GetLocalizedString(LocalizationKey.SHOP_PURCHASE)
                   + questionMark;
            }

            return LanguageManager.GetLocalizedString(LocalizationKey.SHOP_PURCHASE) + " "
               + displayName + " "
               + LanguageManager.GetLocalizedString(LocalizationKey.SHOP_FOR) + " "
               + PayCash.GetComponentInChildren<dfLabel>().Text
               + questionMark;
        }

        /// <summary>
        /// A boxed true counts as success. The header then deducts GameCost, and the result goes on
        /// to the two-argument overload. Null, false or any other value reports the generic
        /// could-not-complete text.
        /// </summary>
        private void ShowPurchaseResultDialog(object obj, AsyncTask task)
        {
            if (obj != null && (bool)obj)
            {
                UIHeader.instance.SubstractReagents(Convert.ToInt32(GameCost));
                ShowPurchaseResultDialog((bool)obj, string.Empty);
            }
            else
            {
                ShowPurchaseResultDialog(
                    null,
                    LanguageManager.GetLocalizedString(LocalizationKey.SHOP_COULDNT_COMPLETE_PURCHASE));
            }
        }

        protected override void OnPurchaseResultDialogSuccess(string message)
        {
            purchaseRestored = message == LanguageManager.GetLocalizedString(LocalizationKey.ALREADY_OWN_THIS_PRODUCT);
        }



        /// <summary>
        /// When the page is hidden it returns early, so neither the failure dialog nor
        /// PurchasingEnded(false) happens.
        /// </summary>
        protected override void OnPurchaseResultDialogFailed(string error)
        {
            if (!Control.IsVisible) return;
            UIDialog.instance.Show(
            LanguageManager.GetLocalizedString(LocalizationKey.SHOP_TRANSACTION_FAILED) + " " + error,
            UIDialog.DialogType.OK,
            true);
            PurchasingEnded(false);
        }

        /// <summary>
        /// Returns true when it has shown its own dialog instead of the purchase confirmation. If
        /// the cash button is usable, the player is offered the cash confirmation instead.
        /// Otherwise only an OK notice is shown.
        /// </summary>
        private bool PayIfNoReagents(string ItemId, string displayName)
        {
            if (!CheckReagents(GameCost))
            {
                if (PayCash.IsInteractive && PayCash.IsEnabled)
                {
                    UIDialog.instance.Show(
                        LanguageManager.GetLocalizedString(LocalizationKey.SHOP_NOT_ENOUGH_REAGENTS_CASH),
                        UIDialog.DialogType.PURCHASE,
                        new UIDialog.OnButtonClick[]
                    {
                        delegate { },
                        delegate { ShowDialogBuyCash(ItemId, displayName); }
                    },
                        true);
                    return true;
                }

                UIDialog.instance.Show(
                    LanguageManager.GetLocalizedString(LocalizationKey.SHOP_NOT_ENOUGH_REAGENTS),
                    UIDialog.DialogType.OK,
                    true);
                return true;
            }
            return false;
        }

        protected void ShowPurchasing()
        {
            UIDialog.instance.Show(LanguageManager.GetLocalizedString(LocalizationKey.SHOP_PURCHASING), UIDialog.DialogType.LOADING, true);
        }

        /// <summary>
        /// Compares only the first reagent entry of the profile. Any exception, for example a
        /// missing profile or an empty list, counts as having enough reagents.
        /// </summary>
        private bool CheckReagents(int cost)
        {
            try
            {
                return ServiceManager.OutGameUserProfile.Reagents[0].Quantity >= cost;
            }
            catch (Exception)
            {
                return true;
            }
        }

        /// <summary>
        /// Recurses up the hierarchy until a parent carries a UIShopMenu, and returns that
        /// component.
        /// </summary>
        private UIShopMenu GetShopMenu(dfControl control)
        {
            if (control.Parent.GetComponent<UIShopMenu>() != null)
            {
                return control.Parent.GetComponent<UIShopMenu>();
            }
            return GetShopMenu(control.Parent);
        }

        public static string LastBuyInfo
        {
            get { return lastBuyInfo; }
        }

        /// <summary>
        /// Triggers the same path as a reagent button click, but only when that button is enabled
        /// and interactive.
        /// </summary>
        public void BuyForInGameCash()
        {
            if (PayGame.IsInteractive && PayGame.IsEnabled)
            {
                SecondButton_Click(null, null);
            }
        }

        /// <summary>
        /// Same as BuyForInGameCash, for the real-money button.
        /// </summary>
        public void BuyForMoney()
        {
            if (PayCash.IsInteractive && PayCash.IsEnabled)
            {
                FirstButton_Click(null, null);
            }
        }

        /// <summary>
        /// Reports only successful purchases that were not restored. For cash, CashValue is parsed
        /// with the invariant culture, so "4.99" always means 4.99, and any parse or handler
        /// exception is logged instead of thrown. For reagents, the product's reagent price is
        /// reported under the currency name "Reagents".
        /// </summary>
        protected void SendAnalytics(bool success)
        {
            if (!success || purchaseRestored) { return; }

            if (lastBoughtByCash)
            {
                try
                {
                    string currency = CurrentProduct.Currency;
                    var value = float.Parse(CurrentProduct.CashValue, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
                    if (onBoughtByCash != null)
                    {
                        onBoughtByCash(lastBuyInfo, value, currency, false);
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogError(ex);
                }
            }
            else
            {
                if (onBoughtByReagents != null)
                {
                    int value = Convert.ToInt32(CurrentProduct.Reagents);
                    onBoughtByReagents(lastBuyInfo, value, "Reagents", true);
                }

            }
        }

        protected string GetInAppCurrencyOrReturnOld(string oldCurrency)
        {
            var currency = string.Empty;
            if (!string.IsNullOrEmpty(currency) && !currency.Contains("UNKNOWN"))
                return currency.Replace(" ", string.Empty);
            else
            {
                Debug.LogWarning("Bad inAppCurrency: " + currency);
                return oldCurrency.Replace(" ", string.Empty);
            }
        }
    }
}
