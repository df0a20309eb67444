/*
 * Drives the shop page that sells extra inventory pages, for real money or for in-game currency.
 * Accepting either price does not buy at once: it sets buyingNextPage, raises PurchasingStarted
 * and asks InAppPurchaseManager for the next page's product id. When GotNextPageProductId fires,
 * BuyNextPageProductId hands that id to the base class purchase. A successful purchase asks the
 * inventory to add a page, and the following OnUserItemsRecieve refreshes prices, shows the
 * success dialog and raises PurchasingEnded(true).
 */
using System.Collections.Generic;
using _GUI._Daikon.Popup;
using Assets._Manager;
using Galmetec.ServerEngine.Client.Model;

namespace Assets._GUI._Daikon.Menu.Shop.Page
{
    public class PageBuyInventory : PageBuy
    {
        public dfControl MaxLimit;

        /// <summary>
        /// True between accepting a price and receiving the product id; it tells
        /// OnGotNextPageProductId whether the id answer belongs to a purchase in progress.
        /// </summary>
        private bool buyingNextPage;

        #region MonoBehaviour

        protected override void Awake()
        {
            base.Awake();

            purchaseItemType = ProductType.InventoryPage;
            // The product wraps a new InventoryPage; the real store id is fetched at purchase time
            // through GetNextPageProductId.
            CurrentProduct = new Assets._GUI._Daikon.Menu.Shop.Utilities.OutGameShopProduct(new InventoryPage());
        }

        protected override void Start()
        {
            base.Start();
            // ShowPurchasing runs every time PurchasingStarted is raised; OnDestroy removes it
            // again.
            this.PurchasingStarted += ShowPurchasing;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            this.PurchasingStarted -= ShowPurchasing;
        }

        #endregion

        public static ShopOnBuyInventory onBoughtByCash;
        public static ShopOnBuyInventory onBoughtByReagents;

        protected override void BindPurchasingEvents()
        {
            Inventory.OnUserItemsRecieve += OnUserItemsRecieve;

            InAppPurchaseManager.GotNextPageProductId += OnGotNextPageProductId;
        }

        protected override void UnbindPurchasingEvents(bool success)
        {
            Inventory.OnUserItemsRecieve -= OnUserItemsRecieve;

            InAppPurchaseManager.GotNextPageProductId -= OnGotNextPageProductId;
        }

        private void OnGotNextPageProductId()
        {
            // Without a pending purchase, the id answer only hides both preloaders.
            if (buyingNextPage)
            {
                BuyNextPageProductId();
            }
            else
            {
                DisplayRealMoneyPreloader(false);
                DisplayReagentsPreloader(false);   
            }
        }

        public void Init()
        {
            Control.Show();
            SetPrices();
        }

        protected override void OnAcceptBuyCash(string ItemId)
        {
            lastBoughtByCash = true;

            // lastBoughtByCash later picks the base purchase path in BuyNextPageProductId; cash
            // requests pass false to GetNextPageProductId, reagent requests pass true.
            buyingNextPage = true;
            this.PurchasingStarted();
            InAppPurchaseManager.instance.GetNextPageProductId(false);
        }

        protected override void OnAcceptBuyGame(string ItemId)
        {
            lastBoughtByCash = false;

            buyingNextPage = true;
            this.PurchasingStarted();
            ShowPurchasing();
            InAppPurchaseManager.instance.GetNextPageProductId(true);
        }

        private void BuyNextPageProductId()
        {
            // Cleared first so a later GotNextPageProductId event does not start a second
            // purchase.
            buyingNextPage = false;
            if (lastBoughtByCash)
            {
                base.OnAcceptBuyCash(InAppPurchaseManager.instance.nextPageProductId);
            }
            else
            {
                base.OnAcceptBuyGame(InAppPurchaseManager.instance.nextPageProductId);
            }
        }

        protected override void OnPurchaseResultDialogSuccess(string message)
        {
            UIDialog.instance.Show(LanguageManager.GetLocalizedString(LocalizationKey.SHOP_REFRESHING), UIDialog.DialogType.LOADING);
            // The added page arrives through Inventory.OnUserItemsRecieve, which finishes the
            // flow.
            ServiceManager.OutGameUserProfile.Inventory.AddNewPage();
        }

        protected override void OnPurchaseResultDialogFailed(string error)
        {
            UIDialog.instance.Show(LanguageManager.GetLocalizedString(LocalizationKey.SHOP_TRANSACTION_FAILED) + " " + error, UIDialog.DialogType.OK);
        }

        private void OnUserItemsRecieve(List<Item> items, List<Item> arg2)
        {
            // Ignored while the page is hidden: prices stay as they were and PurchasingEnded is
            // not raised here.
            if (!Control.IsVisible)
            {
                return;
            }

            SetPrices();
            UIDialog.instance.Show(LanguageManager.GetLocalizedString(LocalizationKey.SHOP_TRANSACTION_SUCCESS), UIDialog.DialogType.OK);
            this.PurchasingEnded(true);
        }

        protected override bool ShouldShowPrices()
        {
            // Prices are shown only below 8 pages, so at 7 pages another page can be bought and at
            // 8 they are hidden.
            return ServiceManager.OutGameUserProfile.Inventory.PagesCount < 8;
        }

        protected override void ShowOwned()
        {
            PayCash.Hide();
            PayGame.Hide();

            MaxLimit.Show();
        }
    }
}
