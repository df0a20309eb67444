/*
 * Two hero panels built on PanelHero. PanelHeroArmors lists the hero's armor items from the loaded
 * inventory and previews each one with that armor's asset. PanelHeroOwnership shows two fixed
 * ribbons, the basic skin and the champion stats. It switches between the skin page and a stats
 * page by the type of the clicked ribbon.
 */
using Assets._GUI._Daikon.Menu.Shop;
using Assets._GUI._Daikon.Menu.Shop.Interfaces;
using Assets._GUI._Daikon.Menu.Shop.Page;
using Assets._GUI._Daikon.Menu.Shop.Panel;
using Assets._OutGame;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Galmetec.ServerEngine.Client.Model;

namespace Assets._GUI._Daikon.Menu.Shop.Panel
{
    public class PanelHeroArmors : PanelHero
    {
        /// <summary>
        /// Keeps inventory items whose HeroDefId equals the hero's entity name and whose type is
        /// Armor. An empty result leaves no ribbons, and HandlePage then hides the page.
        /// </summary>
        protected override void ShowRibbons(Hero hero)
        {
            List<EquipmentItem> listOfArmors = InitDataManager.instance.OutGameInventoryItems
                .Where(invitem => invitem.HeroDefId == hero.HeroInitDataValues.entityName && invitem.ItemType == EquipmentItemType.Armor)
                .ToList();

            var equipmentItems = CopyEqItems(listOfArmors);

            LoadRibbons(equipmentItems);
        }

        protected override void ShowSkinPreview(IOutGameShopProduct product, Hero hero)
        {
            base.ShowSkinPreview(product, hero);
            // The armor asset goes in the second argument and an empty string in the third, the
            // reverse of the weapon panel. The character rotation is reset for each new preview.
            OutGameCharacterPreview.instance.DownloadShopSkin(hero.HeroInitDataValues, ((IOutGameShopItem)product).GetAssetName(), string.Empty, OnLoadSkin);
            ShopMenu.characterRotation.ResetRotation();
        }

        /// <summary>
        /// Each item is wrapped in a ribbon item tagged Armor, so LoadRibbons can read its product
        /// and tier.
        /// </summary>
        private static List<UIShopSkinsRibbonItem> CopyEqItems(IEnumerable<EquipmentItem> equipmentItems)
        {
            List<UIShopSkinsRibbonItem> cloneList = equipmentItems.Select(equipmentItem => new UIShopSkinsRibbonItem(equipmentItem, UIShopSkinsRibbonItem.TypeOfItem.Armor)).ToList();
            return cloneList;
        }
    }
}

public class PanelHeroOwnership : PanelHero
{
    public PageHeroStatistics StatsPage;

    /// <summary>
    /// Always two ribbons built from the hero itself, with the skin first, so HandlePage opens the
    /// skin page.
    /// </summary>
    protected override void ShowRibbons(Hero hero)
    {
        List<UIShopSkinsRibbonItem> equipmentItems = new List<UIShopSkinsRibbonItem>
        {
            new UIShopSkinsRibbonItem(hero, UIShopSkinsRibbonItem.TypeOfItem.BasicSkin), 
            new UIShopSkinsRibbonItem(hero, UIShopSkinsRibbonItem.TypeOfItem.ChampionStats), 
        };

        LoadRibbons(equipmentItems);
    }

    protected override void ShowSkinPreview(IOutGameShopProduct product, Hero hero)
    {
        base.ShowSkinPreview(product, hero);
        // Both asset names are empty, so the hero is requested without an armor or weapon asset.
        OutGameCharacterPreview.instance.DownloadShopSkin(hero.HeroInitDataValues, string.Empty, string.Empty, OnLoadSkin);
        ShopMenu.characterRotation.ResetRotation();
    }
    
    /// <summary>
    /// Overload taking the ribbon item. ShowSkinPage calls it after OpenNewPage has already
    /// initialized SkinPage through the product overload, and it decides which of the two pages
    /// ends up visible. The stats branch reads ShopMenu.CurrentChampionButton.hero, so a champion
    /// button must be selected.
    /// </summary>
    protected void InitPage(UIShopSkinsRibbonItem equipmentItem)
    {
        if (equipmentItem.ItemType == UIShopSkinsRibbonItem.TypeOfItem.ChampionStats)
        {
            SkinPage.Control.Hide();
            StatsPage.Control.Show();
            StatsPage.Init(ShopMenu.CurrentChampionButton.hero);
        }
        else
        {
            StatsPage.Control.Hide();
            SkinPage.Control.Show();
            SkinPage.Initialize(equipmentItem.Product, string.Empty);
            SkinPreloader.SetActive(true);
        }
        OutGameCharacterPreview.instance.DisableCamera(false);
    }
    /// <summary>
    /// No preview is loaded while the stats page is up.
    /// </summary>
    protected override void OnPageChangingEnd()
    {
        if (StatsPage.Control.IsVisible)
        {
            return;
        }
        base.OnPageChangingEnd();
    }

    /// <summary>
    /// Replaces the tier sort. Ribbons come from the hero-ribbon pool in list order with no tier
    /// sprite, and ribbon i gets ZOrder i and number i + 1.
    /// </summary>
    protected override void LoadRibbons(List<UIShopSkinsRibbonItem> equipmentItems)
    {

        for (int i = 0; i < equipmentItems.Count; i++)
        {
            var equipmentItem = equipmentItems[i];
            var ribbon = ShopMenu.GetHeroRibbon();
            ribbon.transform.localScale = Vector3.one;
            RibbonsScrollPanel.AddControl(ribbon.Control);
            RibbonsList.Add(ribbon);
            ribbon.Control.Show();
            ribbon.Control.ZOrder = i;
            string ribbonTierSpriteName = string.Empty;
            ribbon.Init(ribbonTierSpriteName, equipmentItem, ShowSkinPage, i + 1);
        }
    }

    /// <summary>
    /// Unlike the base version, this does not switch off the camera itself. InitPage does that, and
    /// it shows the preloader only for the skin ribbon.
    /// </summary>
    protected override void ShowSkinPage(UIShopSkinsRibbonItem ribbonItem)
    {
        InvokePageChanged();
        OpenNewPage(ribbonItem);
        InitPage(ribbonItem);
    }

    protected override void OnLoadSkin(GameObject skin, GameObject weapon, object objInfo)
    {
        // The camera also stays off if the stats page was opened while the skin was loading.
        if (!Control.IsVisible || ShopMenu.CurrentSkinPanel != this || StatsPage.Control.IsVisible)
        {
            OutGameCharacterPreview.instance.DisableCamera(false);
            return;
        }

        SkinPreloader.SetActive(false);
        OutGameCharacterPreview.instance.EnableCamera();
    }
}
