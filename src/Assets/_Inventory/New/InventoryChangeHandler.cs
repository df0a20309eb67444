/*
 * Callback type that receives the affected slot and the InventoryAction applied to it.
 */
namespace Assets._Inventory.New
{
    public delegate void InventoryChangeHandler(ISlot<IBaseItem> slot, InventoryAction action);
}
