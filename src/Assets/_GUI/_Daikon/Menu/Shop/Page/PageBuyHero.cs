/*
 * Concrete buy pages for heroes and for hero items such as armor and weapons. Initialize loads the
 * product into CurrentProduct, sets title and description and calls SetPrices; item pages also set
 * the tier sprite and scale the item texture. Before a purchase, item pages check inventory space
 * and hero ownership. After a successful purchase, item pages refresh the inventory and hero pages
 * refresh the hero list. The matching received event then updates the prices, shows the success
 * dialog and ends purchasing.
 */
using System.Linq;
using Assets._GUI._Daikon.Menu.Shop.Interfaces;
using _GUI._Daikon.Popup;
using Assets._Manager;
using Galmetec.ServerEngine.Client.Model;
using UnityEngine;

namespace Assets._GUI._Daikon.Menu.Shop.Page
{
    public abstract class PageBuyHero : PageBuy
    {
        public abstract void Initialize(IOutGameShopProduct product, string tierCircleSpriteName);

        /// <summary>
        /// Must run before SetPrices can use CurrentProduct, since Awake leaves the product null.
        /// </summary>
        protected void Init(IOutGameShopProduct product)
        {
            CurrentProduct.ChangeProduct(product);
            Title.Text = product.GetProductName();
            Description.Text = product.GetProductDescription();
            SetPrices();
        }

        /// <summary>
        /// Shown instead of prices when ShouldShowPrices returns false.
        /// </summary>
        protected override void ShowOwned()
        {
            PayCash.Hide();
            PayGame.Hide();
            Owned.Show();
        }
    }

    public abstract class PageBuyHeroItem : PageBuyHero
    {
        public dfSprite TierCircleSprite;
        public dfTextureSprite ItemTextureSprite;
        /// <summary>
        /// Largest side in pixels of the item texture. Each subclass sets it in Awake.
        /// </summary>
        protected int maxItemSize;

        /// <summary>
        /// The inventory-received event is what ends a successful item purchase, so it is only
        /// listened to while a purchase is in progress.
        /// </summary>
        protected override void BindPurchasingEvents()
        {
            Inventory.OnUserItemsRecieve += OnUserItemsRecieve;
        }

        protected override void UnbindPurchasingEvents(bool success)
        {
            Inventory.OnUserItemsRecieve -= OnUserItemsRecieve;
        }

        /// <summary>
        /// The product must also be an IOutGameShopItem, or the cast throws.
        /// </summary>
        public override void Initialize(IOutGameShopProduct product, string tierCircleSpriteName)
        {
            Init(product);
            TierCircleSprite.Show();

            InitGfx(tierCircleSpriteName, (IOutGameShopItem)product);
        }

        protected void InitGfx(string tierCircleSpriteName, IOutGameShopItem item)
        {
            TierCircleSprite.SpriteName = tierCircleSpriteName;

            if (item.GetTexture() != null)
            {
                ItemTextureSprite.Texture = item.GetTexture();
            }

            SetItemTextureSize();
        }

        /// <summary>
        /// Keeps the item's aspect ratio within a square of maxItemSize. With a size of 2 by 1 and
        /// a max of 250, aspect is 2 and the sprite becomes 250 by 125. A taller item gets full
        /// height and a width scaled by aspect. A square item fills the full square.
        /// </summary>
        protected void SetItemTextureSize()
        {
            float aspect = CurrentProduct.Size.x / CurrentProduct.Size.y;

            if (CurrentProduct.Size.x != CurrentProduct.Size.y)
            {
                if (CurrentProduct.Size.x > CurrentProduct.Size.y)
                {
                    ItemTextureSprite.Size = new Vector2(maxItemSize, maxItemSize / aspect);
                }
                else
                {
                    ItemTextureSprite.Size = new Vector2(maxItemSize * aspect, maxItemSize);
                }
            }
            else
            {
                ItemTextureSprite.Size = new Vector2(maxItemSize, maxItemSize);
            }
        }

        /// <summary>
        /// Prices are shown only while the profile does not hold this item id.
        /// </summary>
        protected override bool ShouldShowPrices()
        {
            return !ServiceManager.OutGameUserProfile.IsItemInUserProfile(CurrentProduct.GameID);
        }

        /// <summary>
        /// The reagent or cash confirmation only opens when the inventory has space and the player
        /// owns the item's hero. Otherwise a warning dialog is shown instead.
        /// </summary>
        public override void FirstButton_Click(dfControl control, dfMouseEventArgs mouseEvent)
        {
            if (HaveSpaceInInventory() && HaveChampion(ShowDialogBuyCash))
            {
                base.FirstButton_Click(control, mouseEvent);
            }
        }

        public override void SecondButton_Click(dfControl control, dfMouseEventArgs mouseEvent)
        {
            if (HaveSpaceInInventory() && HaveChampion(ShowDialogBuyGame))
            {
                base.SecondButton_Click(control, mouseEvent);
            }
        }

        /// <summary>
        /// Refreshing the inventory leads to OnUserItemsRecieve, which closes the loading dialog
        /// flow by ending purchasing.
        /// </summary>
        protected override void OnPurchaseResultDialogSuccess(string message)
        {
            base.OnPurchaseResultDialogSuccess(message);
            UIDialog.instance.Show(LanguageManager.GetLocalizedString(LocalizationKey.SHOP_REFRESHING), UIDialog.DialogType.LOADING, true);
            ServiceManager.OutGameUserProfile.Inventory.RefreshInventory(false, true);
        }

        private bool HaveSpaceInInventory()
        {
            if (
                !ServiceManager.OutGameUserProfile.Inventory.CanPlaceItemInInventory(CurrentProduct.Size))
            {
                ShowDialogDontHaveSpaceInInventory();
                return false;
            }
            return true;
        }

        /// <summary>
        /// The callback is the matching confirmation method, so "continue anyway" reopens the right
        /// cash or reagent dialog. That path has already passed the inventory check. First throws
        /// if no out-game hero has this definition id.
        /// </summary>
        private bool HaveChampion(System.Action<string, string> callback)
        {
            if (!ServiceManager.OutGameUserProfile.OwnsHero(((IOutGameShopItem)CurrentProduct.Product).GetHeroDefId()))
            {
                var heroDefId = PersistentSingleton<InitDataManager>.instance.OutGameHeroes.First(a => a.HeroDefId == ((IOutGameShopItem)CurrentProduct.Product).GetHeroDefId()).HeroDefId;
                ShowDialogDontOwnHero(heroDefId, callback);
                return false;
            }
            return true;
        }

        /// <summary>
        /// The hero id is placed in the message between the two localized texts.
        /// </summary>
        protected void ShowDialogDontOwnHero(string localizedEntityName, System.Action<string, string> showDialog)
        {
            UIDialog.instance.Show(
                LanguageManager.GetLocalizedString(LocalizationKey.YOU_DONT_OWN) + " "
                + localizedEntityName + ". "
                + LanguageManager.GetLocalizedString(LocalizationKey.STILL_WANT_TO_CONTINUE),
                UIDialog.DialogType.PURCHASE,
                new UIDialog.OnButtonClick[]
                        {
                            delegate { },
                            delegate { showDialog(CurrentProduct.GameID, CurrentProduct.Name);}
                        },
                true);
        }

        protected void ShowDialogDontHaveSpaceInInventory()
        {
            UIDialog.instance.Show(
                LanguageManager.GetLocalizedString(LocalizationKey.NOT_ENOUGH_SPACE_INVENTORY),
                UIDialog.DialogType.OK,
                true);
        }

        /// <summary>
        /// Ignored while hidden, so neither the success dialog nor PurchasingEnded(true) happens
        /// then.
        /// </summary>
        private void OnUserItemsRecieve(System.Collections.Generic.List<Item> items, System.Collections.Generic.List<Item> list)
        {
            if (!Control.IsVisible) return;
            SetPrices();
            UIDialog.instance.Show(
                LanguageManager.GetLocalizedString(LocalizationKey.SHOP_TRANSACTION_SUCCESS),
                UIDialog.DialogType.OK,
                true);
            PurchasingEnded(true);
        }
    }

    /// <summary>
    /// Armor shares the skin product type with weapons and only differs in texture size.
    /// </summary>
    public class PageBuyHeroItemArmor : PageBuyHeroItem
    {
        protected override void Awake()
        {
            base.Awake();
            purchaseItemType = ProductType.Skin;
            maxItemSize = 160;
        }
    }

    public class PageBuyHeroItemWeapon : PageBuyHeroItem
    {
        protected override void Awake()
        {
            base.Awake();
            purchaseItemType = ProductType.Skin;
            maxItemSize = 250;
        }

        /// <summary>
        /// Weapons also listen for the hero list, in addition to the inventory event from the base
        /// class.
        /// </summary>
        protected override void BindPurchasingEvents()
        {
            base.BindPurchasingEvents();
            UserProfile.OnHeroesRecieve += OnHeroesRecieve;
        }

        protected override void UnbindPurchasingEvents(bool success)
        {
            base.UnbindPurchasingEvents(success);
            UserProfile.OnHeroesRecieve -= OnHeroesRecieve;
        }

        /// <summary>
        /// A null list means the refresh failed. Retry shows the loading dialog and requests the
        /// heroes again, which leads back here. Success here only shows a dialog; ending the
        /// purchase is left to the inventory handler.
        /// </summary>
        private void OnHeroesRecieve(System.Collections.Generic.List<HeroUserData> heroUserDatas)
        {
            if (heroUserDatas == null)
            {
                UIDialog.instance.Show(
                    LanguageManager.GetLocalizedString(LocalizationKey.SHOP_TRANSACTION_FAILED),
                    UIDialog.DialogType.OK_RETRY,
                    new UIDialog.OnButtonClick[]
                    {
                        null,
                        delegate
                        {
                            UIDialog.instance.Show(LanguageManager.GetLocalizedString(LocalizationKey.SHOP_REFRESHING), UIDialog.DialogType.LOADING, true);
                            ServiceManager.OutGameUserProfile.RefreshHeroes();
                        }
                    },
                    true);
            }
            else
            {
                if (!Control.IsVisible) return;
                UIDialog.instance.Show(LanguageManager.GetLocalizedString(LocalizationKey.SHOP_TRANSACTION_SUCCESS), UIDialog.DialogType.OK, true);
            }
        }
    }

    public class PageBuyHeroOwnership : PageBuyHero
    {
        public PageBuyHeroOwnership()
        {
        }

        /// <summary>
        /// The product type is set here rather than in Awake, so it is only valid after Initialize.
        /// </summary>
        public override void Initialize(IOutGameShopProduct product, string tierCircleSpriteName)
        {
            Init(product);
            purchaseItemType = ProductType.Hero;
        }

        /// <summary>
        /// Prices are shown only for a hero that is in the profile and still locked. A hero missing
        /// from the profile is treated as owned.
        /// </summary>
        protected override bool ShouldShowPrices()
        {
            HeroUserData hero = ServiceManager.OutGameUserProfile.Characters.FirstOrDefault(a => a.DefId == ((IOutGameShopHero)CurrentProduct.Product).GetEntityName());
            return (hero != null) && !hero.IsUnlocked;
        }

        protected override void OnPurchaseResultDialogSuccess(string message)
        {
            base.OnPurchaseResultDialogSuccess(message);
            UIDialog.instance.Show(LanguageManager.GetLocalizedString(LocalizationKey.SHOP_REFRESHING), UIDialog.DialogType.LOADING, true);
            // The hero refresh leads to OnHeroesRecieve, which ends the purchase.
            ServiceManager.OutGameUserProfile.RefreshHeroes();
        }

        protected override void BindPurchasingEvents()
        {
            UserProfile.OnHeroesRecieve += OnHeroesRecieve;
        }

        protected override void UnbindPurchasingEvents(bool success)
        {
            UserProfile.OnHeroesRecieve -= OnHeroesRecieve;
        }

        /// <summary>
        /// Same retry loop as the weapon page. On success it also updates the prices to the owned
        /// state and ends purchasing, unless the page is hidden.
        /// </summary>
        private void OnHeroesRecieve(System.Collections.Generic.List<HeroUserData> heroUserDatas)
        {
            if (heroUserDatas == null)
            {
                UIDialog.instance.Show(
                    LanguageManager.GetLocalizedString(LocalizationKey.SHOP_TRANSACTION_FAILED),
                    UIDialog.DialogType.OK_RETRY,
                    new UIDialog.OnButtonClick[]
                    {
                        null,
                        delegate
                        {
                            UIDialog.instance.Show(LanguageManager.GetLocalizedString(LocalizationKey.SHOP_REFRESHING), UIDialog.DialogType.LOADING, true);
                            ServiceManager.OutGameUserProfile.RefreshHeroes();
                        }
                    },
                    true);
            }
            else
            {
                if (!Control.IsVisible) return;
                SetPrices();
                UIDialog.instance.Show(LanguageManager.GetLocalizedString(LocalizationKey.SHOP_TRANSACTION_SUCCESS), UIDialog.DialogType.OK, true);
                PurchasingEnded(true);
            }
        }
    }
}
