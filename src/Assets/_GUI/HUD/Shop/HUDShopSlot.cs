using _GUI._Daikon.Core;
using Assets._Inventory.New;
using Assets._Shop;

namespace Assets._GUI.HUD.Shop
{
    /// <summary>
    /// One item of the in-game shop. Its tier and category are those of the item it offers;
    /// ItemBought tells whether the hero already has it. Clicking it picks the item to buy and
    /// previews the stats an item (not a consumable) gives in HUDStats.
    /// </summary>
    public class HUDShopSlot : UIElement
    {
        public dfTextureSprite icon;

        private IBaseItem item;

        public IBaseItem Item
        {
            get { return item; }
            set
            {
                item = value;
                if (icon != null)
                    icon.Texture = item != null ? item.Icon : null;
            }
        }

        public bool ItemBought { get; set; }

        public ItemTier ItemTier
        {
            get { return item != null ? item.ItemTier : ItemTier.None; }
        }

        public ShopCategory ShopCategory
        {
            get { return item != null ? item.ShopCategory : ShopCategory.None; }
        }

        public void OnClick(dfControl control, dfMouseEventArgs mouseEvent)
        {
            if (item != null && GUIManager.instance.GameLayout != null)
            {
                GUIManager.instance.GameLayout.HUDShop.SelectSlot(this);
                if (item.ItemType != ItemType.ConsumableItem)
                    GUIManager.instance.GameLayout.HUDStats.SetShopStats(this);
            }
        }
    }
}
