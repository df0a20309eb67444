/*
 * Hero panel that lists the hero's weapon items from the loaded inventory and previews each one on
 * the hero with that weapon's asset.
 */
using Assets._GUI._Daikon.Menu.Shop.Interfaces;
using Assets._OutGame;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Galmetec.ServerEngine.Client.Model;

namespace Assets._GUI._Daikon.Menu.Shop.Panel
{
    public class PanelHeroWeapons : PanelHero
    {
        /// <summary>
        /// Same filter as the armor panel, but for Weapon items; an empty result leaves no ribbons.
        /// </summary>
        protected override void ShowRibbons(Hero hero)
        {
            List<EquipmentItem> listOfWeapons = InitDataManager.instance.OutGameInventoryItems
              .Where(invitem => invitem.HeroDefId == hero.HeroInitDataValues.entityName && invitem.ItemType == EquipmentItemType.Weapon)
              .ToList();

            var equipmentItems = CopyEqItems(listOfWeapons);

            LoadRibbons(equipmentItems);
        }

        private static List<UIShopSkinsRibbonItem> CopyEqItems(IEnumerable<EquipmentItem> equipmentItems)
        {
            List<UIShopSkinsRibbonItem> cloneList = equipmentItems.Select(equipmentItem => new UIShopSkinsRibbonItem(equipmentItem, UIShopSkinsRibbonItem.TypeOfItem.Weapon)).ToList();
            return cloneList;
        }

        protected override void ShowSkinPreview(IOutGameShopProduct product, Hero hero)
        {
            base.ShowSkinPreview(product, hero);
            // The weapon asset goes in the third argument and an empty string in the second, the
            // reverse of the armor panel.
            OutGameCharacterPreview.instance.DownloadShopSkin(hero.HeroInitDataValues, string.Empty, ((IOutGameShopItem)product).GetAssetName(), OnLoadSkin);
            ShopMenu.characterRotation.ResetRotation();
        }
    }
}
