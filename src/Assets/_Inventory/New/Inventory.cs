using Assets._Controllable.BasicEntity;
using Assets._Shop;

namespace Assets._Inventory.New
{
    /// <summary>
    /// A hero's in-game item inventory: a slot for each tier (basic, advanced, peak) of each kind of
    /// item (weapon, garment, talisman), in that order, as the stats panel reads them.
    /// </summary>
    public class Inventory : BaseInventory
    {
        public Inventory(IHeroControllable owner, int capacity) : base(owner, capacity)
        {
        }

        protected override ISlot<IBaseItem> CreateSlot(int slotId)
        {
            return new ItemSlot(slotId, ItemType.Item, ItemTier.Basic + slotId % 3, (ShopCategory)((int)ShopCategory.Weapon + slotId / 3));
        }
    }
}
