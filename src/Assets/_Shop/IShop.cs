/*
 * Shop contract that lists available items, checks and buys an item Id against a wallet and a slot
 * inventory, and carries its ShopType, category preferences and vendor Entity.
 */
using System.Collections.Generic;
using Assets._Common;
using Assets._Controllable.BasicEntity;
using Assets._Inventory.New;

namespace Assets._Shop
{
    public interface IShop
    {
        Id Id { get; }

        IItem Buy(Id id, IWallet wallet, IInventory<ISlot<IBaseItem>> inventory);
        List<IItem> AvilableItems { get; }

        ShopType ShopType { get; }

        bool CanBuyItem(Id id, IWallet wallet, IInventory<ISlot<IBaseItem>> inventory);

        IShopCategoryPreferences CategoriesPreferences { get; }

        Entity Vendor { get; }

        /// <summary>
        /// Takes the inventory as input, so an item's price can depend on what the buyer already
        /// holds.
        /// </summary>
        int CalculateItemPrice(IItem item, IInventory<ISlot<IBaseItem>> inventory);
    }
}
