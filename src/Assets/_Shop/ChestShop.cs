using Assets._Inventory.New;

namespace Assets._Shop
{
    /// <summary>
    /// The shop of a chest vendor: heroes refill their chosen potions and bombs there.
    /// </summary>
    public class ChestShop : Shop
    {
        public ChestShop(ChestVendor vendor) : base(ShopType.Chest, vendor)
        {
        }

        protected override bool Sells(Item item)
        {
            return item.ItemType == ItemType.ConsumableItem;
        }
    }
}
