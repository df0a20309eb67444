/*
 * Kind of change that InventoryChangeHandler reports together with the affected slot.
 */
namespace Assets._Inventory.New
{
    public enum InventoryAction
    {
        None,
        ItemAdded,
        ItemRemoved,
        ItemRemovedAdded
    }
}
