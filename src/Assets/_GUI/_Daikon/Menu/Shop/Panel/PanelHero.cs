/*
 * Base for hero shop panels that list a hero's items as ribbons in a scroll panel and show the
 * selected one on a skin page with a 3D preview. Subclasses fill the ribbons in ShowRibbons,
 * usually by passing items to LoadRibbons, which sorts them by proficiency tier and wires each
 * ribbon's click to ShowSkinPage. ShowSkinPage raises the shop's PageChanged event, marks the
 * clicked ribbon as selected and initializes the page. When the shop reports that the page change
 * has ended, OnPageChangingEnd asks the subclass for a preview, and OnLoadSkin turns the preview
 * camera on only if this panel is still the one shown. Ribbons go back to the shop menu's pool
 * before every refill.
 */
using Assets._GUI._Daikon.Menu.Shop.Page;
using Assets._GUI._Daikon.Menu.Shop.Interfaces;
using Assets._OutGame;
using _GUI._Daikon.Menu.Champion;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Galmetec.ServerEngine.Client.Model;
using UnityEngine;
using Assets._GUI._Daikon.Menu.Shop;

namespace Assets._GUI._Daikon.Menu.Shop.Panel
{
    public abstract class PanelHero : Assets._GUI._Daikon.Menu.Shop.Panel.Panel
    {
        /// <summary>
        /// Sprite names for ribbon backgrounds; GetRibbonTierSpriteName picks one of these three
        /// for each proficiency tier.
        /// </summary>
        public string ribbonGold;
        public string ribbonSilver;
        public string ribbonSteel;
        public dfScrollPanel RibbonsScrollPanel;
        /// <summary>
        /// Ribbons currently shown, in the order LoadRibbons added them; pad navigation indexes
        /// RibbonsScrollPanel.Controls with positions bounded by this list's count.
        /// </summary>
        public List<UIShopSkinRibbon> RibbonsList;
        protected UIShopSkinRibbon selectedRibbon;
        public PageBuyHero SkinPage;
        /// <summary>
        /// Sprite names for the page's tier circle; GetCircleTierSpriteName picks one of these
        /// three.
        /// </summary>
        public string circleGold;
        public string circleSilver;
        public string circleSteel;
        public global::_GUI._Daikon.Menu.Champion.UIShopMenu ShopMenu;
        /// <summary>
        /// Set as soon as Initialize starts, so Start launches the loading coroutine at most once.
        /// </summary>
        private bool _isIinited;
        public GameObject SkinPreloader;
        /// <summary>
        /// Position used by SelectPreviousRibbon and SelectNextRibbon; reset to 0 whenever the
        /// ribbons are cleared.
        /// </summary>
        private int _currentRibbonIndex;

        protected abstract void ShowRibbons(Hero hero);
        public void Awake()
        {
            DisplayBumpers();
        }

        private void Start()
        {
            // PageChangingEnd is subscribed even while initialization is still waiting, so
            // OnPageChangingEnd can run before the data is loaded.
            if (!_isIinited) { StartCoroutine(Initialize()); }

            ShopMenu.PageChangingEnd += OnPageChangingEnd;
        }

        private void Destroy()
        {
            ShopMenu.PageChangingEnd -= OnPageChangingEnd;
        }

        /// <summary>
        /// Polls once per frame until the init data manager exists and reports its data as loaded.
        /// It then ties Show and Hide to this control's visibility and starts with the skin page
        /// hidden.
        /// </summary>
        protected IEnumerator Initialize()
        {
            _isIinited = true;
            while (InitDataManager.instance == null || !InitDataManager.instance.DataLoaded)
            {
                yield return new WaitForEndOfFrame();
            }

            GetComponent<dfControl>().IsVisibleChanged += SkinsPanelVisibleChanged;
            Initialize2();
        }

        protected void SkinsPanelVisibleChanged(dfControl control, bool value)
        {
            if(value)
            {
                Show();
            }
            else
            {
                Hide();
            }
        }
        public virtual void Show()
        {
        }

        public virtual void Hide()
        {
        }

        private void DisplayBumpers()
        {
            if (IsInputPad())
            {
            }
        }

        private bool IsInputPad()
        {
            return InputManager.InputType == InputType.Pad;
        }

        protected void Initialize2()
        {

            SkinPage.Control.Hide();
        }

        /// <summary>
        /// Order matters here: ClearRibbons pools the old ribbons before ShowRibbons adds new ones,
        /// and HandlePage then reads the new list.
        /// </summary>
        public void ShowPageAndRibbons(Hero hero)
        {
            ClearRibbons();
            ShowRibbons(hero);
            HandlePage();
        }

        /// <summary>
        /// With no ribbons the page is hidden. In both cases the preview camera is turned off and
        /// the preloader shown, and OnLoadSkin reverses this once a skin has loaded. The first
        /// ribbon is selected here and selected again by ChangeRibbonSelection inside ShowSkinPage.
        /// </summary>
        protected void HandlePage()
        {
            UIShopSkinRibbon firstRibbon = GetFirstRibbon();

            if (firstRibbon != null)
            {
               firstRibbon.Select();
               ShowSkinPage(firstRibbon.RibbonItem);
            }
            else
            {
                HideSkinPage();
            }

            OutGameCharacterPreview.instance.DisableCamera(false);
            SkinPreloader.gameObject.SetActive(true);
        }

        private void HideSkinPage()
        {
            SkinPage.Control.Hide();
        }

        public void HidePageAndRibbons()
        {
            ClearRibbons();
            HideSkinPage();
        }

        /// <summary>
        /// Every shown ribbon goes back to the shop menu's pool and a fresh list replaces the old
        /// one, so no pooled ribbon stays referenced here.
        /// </summary>
        private void ClearRibbons()
        {
            _currentRibbonIndex = 0;
            foreach (UIShopSkinRibbon shopSkinRibbon in RibbonsList)
            {
                ShopMenu.PoolRibbon(shopSkinRibbon);
            }
            RibbonsList = new List<UIShopSkinRibbon>();
        }

        protected UIShopSkinRibbon GetFirstRibbon()
        {
            return RibbonsList.Count > 0 ? RibbonsList[0] : null;
        }

        /// <summary>
        /// Adds ribbons highest tier first, and items keep their input order within a tier. Items
        /// whose tier is not one of these four get no ribbon. For example, items tiered [Tier1,
        /// Tier3, Tier1] give ribbons Tier3, Tier1, Tier1 with ZOrder 0, 1, 2.
        /// </summary>
        protected virtual void LoadRibbons(List<UIShopSkinsRibbonItem> equipmentItems)
        {
            var typeOfProficiencies = new[]
            {
                EquipmentItemProficiencyTier.Tier3,
                EquipmentItemProficiencyTier.Tier2,
                EquipmentItemProficiencyTier.Tier1,
                EquipmentItemProficiencyTier.Tier0
            };

            int skinCounter = 0;

            foreach (var proficiency in typeOfProficiencies)
            {
                // Local copy that the filter lambda below captures.
                EquipmentItemProficiencyTier tier = proficiency;
                foreach (var equipmentItem in equipmentItems.Where(item => item.Product.GetProficiencyTier() == tier))
                {
                    var ribbon = ShopMenu.GetRibbon();
                    ribbon.transform.localScale = Vector3.one;
                    RibbonsScrollPanel.AddControl(ribbon.Control);
                    RibbonsList.Add(ribbon);
                    ribbon.Control.Show();
                    // Post-increment: the first ribbon gets ZOrder 0 and Init receives 1, so the
                    // number passed to Init is one-based.
                    ribbon.Control.ZOrder = skinCounter++;
                    string ribbonTierSpriteName = GetRibbonTierSpriteName(equipmentItem.Product.GetProficiencyTier());
                    ribbon.Init(ribbonTierSpriteName, 
                        equipmentItem, 
                        ShowSkinPage, 
                        skinCounter);
                }
            }
        }

        /// <summary>
        /// Click handler given to every ribbon. It raises the page change first, then fills the
        /// page. The camera stays off with the preloader shown until a preview load reaches
        /// OnLoadSkin.
        /// </summary>
        protected virtual void ShowSkinPage(UIShopSkinsRibbonItem ribbonItem)
        {
            InvokePageChanged();
            OpenNewPage(ribbonItem);
            OutGameCharacterPreview.instance.DisableCamera(false);
            SkinPreloader.SetActive(true);
        }

        protected void OpenNewPage(UIShopSkinsRibbonItem ribbonItem)
        {
            ChangeRibbonSelection(ribbonItem);
            LoadPage();
            InitPage(ribbonItem.Product);
        }
        /// <summary>
        /// A preview is loaded only when this panel is the shop's current one and a champion button
        /// with a hero is selected. Other panels listening to the same event do nothing.
        /// </summary>
        protected virtual void OnPageChangingEnd()
        {
            if (ShopMenu.CurrentSkinPanel == this && SkinPage != null && ShopMenu.CurrentChampionButton != null && ShopMenu.CurrentChampionButton.hero != null)
            {
                ShowSkinPreview(SkinPage.CurrentProduct.Product, ShopMenu.CurrentChampionButton.hero);
            }
        }

        /// <summary>
        /// Hands ShopMenu.PageChangingEnded to PageChanged subscribers such as
        /// ShopPageChanger.BrakeOff, which run it once their page transition finishes. Nothing is
        /// raised while UIShopMenu.DontSelectHeroOnStart is set or when there are no subscribers.
        /// </summary>
        protected void InvokePageChanged()
        {
            if (ShopMenu.PageChanged != null)
            {
                if (!UIShopMenu.DontSelectHeroOnStart)
                {
                    ShopMenu.PageChanged(ShopMenu.PageChangingEnded);
                }
            }
        }

        /// <summary>
        /// The page is always shown, but DisplayBumpers runs only when the scroll panel holds at
        /// least one control.
        /// </summary>
        protected void LoadPage()
        {
            SkinPage.Control.Show();

            if (RibbonsScrollPanel.Controls.Count <= 0)
            {
                return;
            }
            DisplayBumpers();
        }

        protected void InitPage(IOutGameShopProduct product)
        {
            var circleTierSpriteName = GetCircleTierSpriteName(product.GetProficiencyTier());
            SkinPage.Initialize(product, circleTierSpriteName);
        }

        /// <summary>
        /// The previous ribbon is deselected first so that only one ribbon is marked. First throws
        /// if product matches no ribbon in RibbonsList, so the item must come from the current
        /// list.
        /// </summary>
        protected void ChangeRibbonSelection(UIShopSkinsRibbonItem product)
        {
            if (selectedRibbon != null)
            {
                selectedRibbon.Deselect();
            }
            selectedRibbon = RibbonsList.First(a => a.RibbonItem == product);
            selectedRibbon.Select();
        }

        /// <summary>
        /// Base part of a preview request, which only shows the preloader. Overrides add the
        /// download call that later reaches OnLoadSkin.
        /// </summary>
        protected virtual void ShowSkinPreview(IOutGameShopProduct product, Hero hero)
        {
            SkinPreloader.SetActive(true);
        }

        /// <summary>
        /// Download callback. If the panel was hidden, or another panel became current while the
        /// skin loaded, the camera stays off and the preloader is left as it is.
        /// </summary>
        protected virtual void OnLoadSkin(GameObject skin, GameObject weapon, object objInfo)
        {
            if (!Control.IsVisible || ShopMenu.CurrentSkinPanel != this)
            {
                OutGameCharacterPreview.instance.DisableCamera(false);
                return;
            }

            SkinPreloader.SetActive(false);
            OutGameCharacterPreview.instance.EnableCamera();
        }

        /// <summary>
        /// Tier3 and Tier2 both map to the gold ribbon, and any value outside the four tiers gets
        /// an empty sprite name.
        /// </summary>
        protected string GetRibbonTierSpriteName(EquipmentItemProficiencyTier proficiencyTier)
        {
            switch (proficiencyTier)
            {
                case EquipmentItemProficiencyTier.Tier3:
                    return ribbonGold;
                case EquipmentItemProficiencyTier.Tier2:
                    return ribbonGold;
                case EquipmentItemProficiencyTier.Tier1:
                    return ribbonSilver;
                case EquipmentItemProficiencyTier.Tier0:
                    return ribbonSteel;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Moves back one ribbon and wraps from the first to the last: with 3 ribbons, index 0
        /// becomes -1 and then 2. The index is applied to RibbonsScrollPanel.Controls, so the
        /// panel's controls are expected in the same order as RibbonsList. Click triggers the
        /// ribbon, and the scroll panel then moves to that index.
        /// </summary>
        public void SelectPreviousRibbon()
        {
            _currentRibbonIndex--;
            if (_currentRibbonIndex < 0)
            {
                _currentRibbonIndex = RibbonsList.Count - 1;
            }
            var ribbon = RibbonsScrollPanel.Controls[_currentRibbonIndex].GetComponent<UIShopSkinRibbon>();
            if (ribbon == null)
            {
                Debug.LogError("No UIShopSkinRibbon component!");
                return;
            }
            ribbon.Click();
            RibbonsScrollPanel.MoveToIndex(_currentRibbonIndex);
        }

        /// <summary>
        /// Mirror of SelectPreviousRibbon: with 3 ribbons, index 2 becomes 3 and wraps to 0.
        /// </summary>
        public void SelectNextRibbon()
        {
            _currentRibbonIndex++;
            if (_currentRibbonIndex > RibbonsList.Count - 1)
            {
                _currentRibbonIndex = 0;
            }
            var ribbon = RibbonsScrollPanel.Controls[_currentRibbonIndex].GetComponent<UIShopSkinRibbon>();
            if (ribbon == null)
            {
                Debug.LogError("No UIShopSkinRibbon component!");
                return;
            }
            ribbon.Click();
            RibbonsScrollPanel.MoveToIndex(_currentRibbonIndex);
        }

        /// <summary>
        /// Both purchase calls are forwarded to the skin page, which holds the current product.
        /// </summary>
        public void BuyForInGameCash()
        {
            SkinPage.BuyForInGameCash();
        }

        public void BuyForMoney()
        {
            SkinPage.BuyForMoney();
        }

        /// <summary>
        /// Unlike the ribbon lookup, Tier0 and any other value fall back to the steel circle rather
        /// than to an empty name.
        /// </summary>
        protected virtual string GetCircleTierSpriteName(EquipmentItemProficiencyTier proficiencyTier)
        {
            switch (proficiencyTier)
            {
                case EquipmentItemProficiencyTier.Tier3:
                    return circleGold;
                case EquipmentItemProficiencyTier.Tier2:
                    return circleGold;
                case EquipmentItemProficiencyTier.Tier1:
                    return circleSilver;
                default:
                    return circleSteel;
            }
        }
    }
}
