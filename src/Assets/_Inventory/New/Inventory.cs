using Assets._Controllable.BasicEntity;

namespace Assets._Inventory.New
{
    /// <summary>
    /// A hero's in-game item inventory: its slots take items of any tier and category.
    /// </summary>
    public class Inventory : BaseInventory
    {
        public Inventory(IHeroControllable owner, int capacity) : base(owner, capacity)
        {
        }

        protected override ISlot<IBaseItem> CreateSlot(int slotId)
        {
            return new ItemSlot(slotId, ItemType.Item);
        }
    }
}
