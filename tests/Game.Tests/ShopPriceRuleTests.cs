/*
 * Builds a small scene by hand, with the managers, a dialog and the shop's inventory page wired
 * from bare controls, and calls the page's methods directly to check its price rules. The
 * constructor points ServiceManager at a fresh UserProfile, which each test edits before calling
 * Init or the pay button's click handler. It then steps the engine until the purchase manager
 * reports the reagent prices downloaded. Results are read from the page's controls and from the
 * shared UIDialog's message text.
 */
using System.Collections.Generic;
using _GUI._Daikon.Popup;
using Assets._GUI._Daikon.Menu.Shop.Page;
using Assets._Manager;
using Galmetec.ServerEngine.Client.Model;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The price rules of the shop's inventory page: the prices come from the backend's price
    /// list, the page is sold until the inventory has its last page, and buying for reagents needs
    /// as many reagents of the first kind as the price.
    /// </summary>
    [Collection("Engine")]
    public class ShopPriceRuleTests
    {
        readonly PageBuyInventory page;
        readonly UserProfile profile = new UserProfile();

        public ShopPriceRuleTests()
        {
            Engine.Reset();
            // Clears both offline flags, which are static and may have been left set by other
            // tests.
            ServiceManager.ServiceCrash = NetworkManager.isOfflineMode = false;
            ServiceManager.OutGameUserProfile = profile;
            // Set inside the BuildScene callback and copied into the readonly field after that
            // call returns.
            PageBuyInventory built = null;
            Engine.BuildScene(() =>
            {
                new GameObject("ServiceManager").AddComponent<ServiceManager>();
                new GameObject("InAppPurchaseManager").AddComponent<InAppPurchaseManager>();
                new GameObject("LanguageManager").AddComponent<LanguageManager>().availableLanguages = new List<string> { "EN" };
                var dialog = Part<dfPanel>(null, "Dialog").gameObject.AddComponent<UIDialog>();
                dialog.buttonLeft = Part<dfButton>(dialog.gameObject, "ButtonLeft");
                dialog.buttonCenter = Part<dfButton>(dialog.gameObject, "ButtonCenter");
                dialog.buttonRight = Part<dfButton>(dialog.gameObject, "ButtonRight");
                foreach (dfButton button in new[] { dialog.buttonLeft, dialog.buttonCenter, dialog.buttonRight })
                    button.gameObject.AddComponent<ControlNavigation>();
                dialog.buttonRight.BackgroundSprite = dialog.buttonRight.FocusSprite = "button-red";
                dialog.textMessage = Part<dfLabel>(dialog.gameObject, "TextMessage");
                dialog.FullScreenBackground = Part<dfPanel>(dialog.gameObject, "Background");
                dialog.preloader = new GameObject("Preloader");

                built = Part<dfPanel>(null, "PageBuyInventory").gameObject.AddComponent<PageBuyInventory>();
                built.PayCash = Part<dfButton>(built.gameObject, "PayCash");
                // Each pay button gets a child label; the tests read the price from it with
                // GetComponentInChildren.
                Part<dfLabel>(built.PayCash.gameObject, "Label");
                built.PayGame = Part<dfButton>(built.gameObject, "PayGame");
                Part<dfLabel>(built.PayGame.gameObject, "Label");
                built.MaxLimit = Part<dfPanel>(built.gameObject, "MaxLimit");
                built.Owned = Part<dfPanel>(built.gameObject, "Owned");
                // Hidden at the start, so a later visible state comes from Init.
                built.MaxLimit.Hide();
                built.Title = Part<dfLabel>(built.gameObject, "Title");
                built.Description = Part<dfLabel>(built.gameObject, "Description");
            });
            page = built;
            // Steps the engine at most 300 times while waiting for the price list, which holds the
            // prices the tests expect.
            for (int i = 0; i < 300 && !InAppPurchaseManager.instance.IsReagentPricesDownloaded; i++)
                Engine.Step();
        }

        [Fact]
        public void TheNextPageSellsForThePriceListsReagentsUntilTheInventoryHasEightPages()
        {
            // With seven pages the next page is for sale, and the label shows the price followed
            // by the currency sprite markup. With eight, both pay buttons are hidden and the limit
            // panel shows.
            profile.Inventory.PagesCount = 7;
            page.Init();
            Assert.Equal("30 [sprite \"ingame-currency\"] ", page.PayGame.GetComponentInChildren<dfLabel>().Text);
            Assert.True(page.PayGame.IsVisible && page.PayGame.IsEnabled);
            Assert.False(page.MaxLimit.IsVisible);

            profile.Inventory.PagesCount = 8;
            page.Init();
            Assert.False(page.PayGame.IsVisible || page.PayCash.IsVisible);
            Assert.True(page.MaxLimit.IsVisible);
        }

        [Fact]
        public void BuyingForReagentsAsksFirstOnlyWithAsManyReagentsOfTheFirstKindAsThePrice()
        {
            // 29 of the first kind and 100 of the second: only the first kind counts, so 29
            // against a price of 30 falls short despite the 100.
            profile.Reagents = new List<Reagent> { new Reagent { ReagentType = ReagentType.Air, Quantity = 29 }, new Reagent { ReagentType = ReagentType.Earth, Quantity = 100 } };
            page.Init();
            page.SecondButton_Click(page.PayGame, null);
            // Short of reagents, the player is offered to pay with money instead.
            Assert.Equal(LanguageManager.GetLocalizedString(LocalizationKey.SHOP_NOT_ENOUGH_REAGENTS_CASH), UIDialog.instance.textMessage.Text);

            // The dialog is hidden first, so the message read next comes from the second click.
            UIDialog.instance.Hide();
            // Exactly the price, 30, is enough, and the dialog asks to confirm buying for 30.
            profile.Reagents[0].Quantity = 30;
            page.SecondButton_Click(page.PayGame, null);
            Assert.Contains(LanguageManager.GetLocalizedString(LocalizationKey.SHOP_FOR) + " 30", UIDialog.instance.textMessage.Text);
        }

        /// <summary>
        /// Creates a GameObject with the given name, parents it when a parent is given, and adds a
        /// control of type T.
        /// </summary>
        static T Part<T>(GameObject parent, string name) where T : dfControl
        {
            var go = new GameObject(name);
            if (parent != null)
                go.transform.parent = parent.transform;
            return go.AddComponent<T>();
        }
    }
}
