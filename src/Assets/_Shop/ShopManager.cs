using System.Collections.Generic;
using Assets._Controllable._EntityPreferences;
using Assets._Controllable.BasicEntity;
using Assets._Inventory.New;

namespace Assets._Shop
{
    /// <summary>
    /// Makes the shops of the map's vendors and the consumable slots bound to a hero's chosen
    /// items.
    /// </summary>
    public class ShopManager : Singleton<ShopManager>
    {
        private readonly List<IShop> shops = new List<IShop>();
        private readonly List<VendorEntity> vendors = new List<VendorEntity>();

        public IShop AddShop(ShopType shopType, Entity vendor)
        {
            IShop shop = new Shop(shopType, vendor);
            shops.Add(shop);
            return shop;
        }

        public IShop AddChestShop(ChestVendor vendor)
        {
            IShop shop = new ChestShop(vendor);
            shops.Add(shop);
            return shop;
        }

        /// <summary>The shop of that id, or null.</summary>
        public IShop GetShop(string id)
        {
            return shops.Find(shop => shop.Id != null && shop.Id.Value == id);
        }

        public void AddVendor(VendorEntity vendor)
        {
            if (!vendors.Contains(vendor))
            {
                vendors.Add(vendor);
            }
        }

        /// <summary>
        /// One consumable slot per category the hero has chosen an item for (its potion, its
        /// bomb), in the order the choices were made.
        /// </summary>
        public List<ISlot<IBaseItem>> GenerateBindedItemSlots(HeroItemPreferences preferences, IHeroControllable hero)
        {
            List<ISlot<IBaseItem>> slots = new List<ISlot<IBaseItem>>();
            foreach (ShopCategory category in preferences.Keys)
            {
                slots.Add(new ItemSlot(slots.Count, ItemType.ConsumableItem, ItemTier.None, category));
            }
            return slots;
        }
    }
}
