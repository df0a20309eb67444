using Assets._Controllable.BasicEntity;

namespace Assets._Inventory.New
{
    /// <summary>
    /// A hero's potions and bombs. The hero replaces the starting slots with ones bound to its
    /// chosen items (ShopManager.GenerateBindedItemSlots).
    /// </summary>
    public class ConsumableInventory : BaseInventory
    {
        public ConsumableInventory(IHeroControllable owner, int capacity) : base(owner, capacity)
        {
        }

        protected override ISlot<IBaseItem> CreateSlot(int slotId)
        {
            return new ItemSlot(slotId, ItemType.ConsumableItem);
        }

        public new ItemSlot GetSlot(int slotId)
        {
            return base.GetSlot(slotId) as ItemSlot;
        }
    }
}
