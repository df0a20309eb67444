using System.Collections.Generic;
using Assets._Inventory.New;
using UnityEngine;

namespace _GUI._Daikon.Item
{
    /// <summary>
    /// One player row of a match summary: hero icon, name, level, kills, deaths, assists and the
    /// icons of the best weapon, garment and talisman. Init with a hero reads the live hero on every
    /// Refresh; Init with a HeroSummaryContainer shows the values cached at the match end.
    /// </summary>
    public class HUDSummaryPlayerItem : MonoBehaviour
    {
        public dfTextureSprite heroIcon;
        public dfLabel nameLabel;
        public dfLabel levelLabel;
        public dfLabel killsLabel;
        public dfLabel deathsLabel;
        public dfLabel assistsLabel;
        public dfTextureSprite damageSlotIcon;
        public dfTextureSprite defenseSlotIcon;
        public dfTextureSprite powerSlotIcon;

        private IHeroControllable hero;
        private HeroSummaryContainer summary;

        public void Init(IHeroControllable player)
        {
            hero = player;
            summary = null;
            Refresh();
        }

        public void Init(HeroSummaryContainer player)
        {
            summary = player;
            hero = null;
            Refresh();
        }

        public void Refresh()
        {
            if (hero != null)
            {
                Show(hero.Icon, hero.EntityName, hero.Lvl, hero.Score.Kills, hero.Score.Deaths, hero.Score.Assists,
                    GetMaxTierItemIcon(hero.Inventory.GetSlotsByCategory(Assets._Shop.ShopCategory.Weapon)),
                    GetMaxTierItemIcon(hero.Inventory.GetSlotsByCategory(Assets._Shop.ShopCategory.Garment)),
                    GetMaxTierItemIcon(hero.Inventory.GetSlotsByCategory(Assets._Shop.ShopCategory.Talisman)));
            }
            else if (summary != null)
            {
                Texture2D icon = string.IsNullOrEmpty(summary.Icon) ? null : TextureManager.instance.GetTexture(summary.Icon);
                Show(icon, summary.EntityName, summary.Lvl, summary.Kills, summary.Deaths, summary.Assists,
                    summary.damageSlotIcon, summary.defenseSlotIcon, summary.powerSlotIcon);
            }
        }

        private void Show(Texture2D icon, string entityName, int level, int kills, int deaths, int assists,
            Texture2D damageIcon, Texture2D defenseIcon, Texture2D powerIcon)
        {
            heroIcon.Texture = icon;
            nameLabel.Text = entityName;
            levelLabel.Text = level.ToString();
            killsLabel.Text = kills.ToString();
            deathsLabel.Text = deaths.ToString();
            assistsLabel.Text = assists.ToString();
            SetSlotIcon(damageSlotIcon, damageIcon);
            SetSlotIcon(defenseSlotIcon, defenseIcon);
            SetSlotIcon(powerSlotIcon, powerIcon);
        }

        private static void SetSlotIcon(dfTextureSprite sprite, Texture2D texture)
        {
            if (sprite == null)
                return;
            sprite.Texture = texture;
            sprite.IsVisible = texture != null;
        }

        /// <summary>
        /// The icon of the highest-tier item in the slots (Peak over Advanced over Basic); null
        /// when they hold none.
        /// </summary>
        public static Texture2D GetMaxTierItemIcon(List<ISlot<IBaseItem>> slots)
        {
            IBaseItem best = null;
            if (slots == null)
                return null;

            foreach (ISlot<IBaseItem> slot in slots)
            {
                if (slot == null || slot.Item == null)
                    continue;
                if (best == null || slot.Item.ItemTier > best.ItemTier)
                    best = slot.Item;
            }
            return best != null ? best.Icon : null;
        }
    }
}
