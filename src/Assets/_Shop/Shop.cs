using System.Collections.Generic;
using System.Linq;
using Assets._Common;
using Assets._Controllable.BasicEntity;
using Assets._Inventory.New;

namespace Assets._Shop
{
    /// <summary>
    /// A vendor's shop. It sells the init data's items of the kinds its type offers, at their
    /// price: a purchase needs the cash, a free place in the inventory and unlocked items.
    /// </summary>
    public class Shop : IShop
    {
        public Shop(ShopType shopType, Entity vendor)
        {
            ShopType = shopType;
            Vendor = vendor;
            Id = new Id(shopType + "_" + (vendor != null ? vendor.name : string.Empty));
            CategoriesPreferences = new ShopCategoryPreferences();
        }

        public Id Id { get; private set; }
        public ShopType ShopType { get; private set; }
        public Entity Vendor { get; private set; }
        public IShopCategoryPreferences CategoriesPreferences { get; private set; }

        /// <summary>
        /// Read from the init data on each call, so it follows a reload.
        /// </summary>
        public List<IItem> AvilableItems
        {
            get
            {
                List<Item> items = PersistentSingleton<InitDataManager>.instance.Items;
                if (items == null)
                {
                    return new List<IItem>();
                }
                return items.Where(Sells).Cast<IItem>().ToList();
            }
        }

        /// <summary>
        /// The chest shop sells consumables only; the others sell every item.
        /// </summary>
        protected virtual bool Sells(Item item)
        {
            return true;
        }

        public int CalculateItemPrice(IItem item, IInventory<ISlot<IBaseItem>> inventory)
        {
            return item.Price;
        }

        public bool CanBuyItem(Id id, IWallet wallet, IInventory<ISlot<IBaseItem>> inventory)
        {
            IItem item = FindItem(id);
            return item != null && wallet != null && inventory != null
                && !inventory.ItemsLocked
                && wallet.Cash >= CalculateItemPrice(item, inventory)
                && inventory.CanAddItem(item) != null;
        }

        /// <summary>
        /// Puts a copy of the item in the inventory and takes its price from the wallet; null when
        /// it cannot be bought.
        /// </summary>
        public IItem Buy(Id id, IWallet wallet, IInventory<ISlot<IBaseItem>> inventory)
        {
            if (!CanBuyItem(id, wallet, inventory))
            {
                return null;
            }
            IItem item = FindItem(id);
            int price = CalculateItemPrice(item, inventory);
            IItem bought = item.ShallowCopy();
            if (inventory.AddItem(bought) == null)
            {
                return null;
            }
            wallet.Cash -= price;
            wallet.TotalCashSpend += price;
            return bought;
        }

        private IItem FindItem(Id id)
        {
            return id == null ? null : AvilableItems.FirstOrDefault(item => item.Id == id);
        }
    }
}
