/*
 * Callback type that receives a Statistics value when inventory stats change.
 */
using Assets._Common;

namespace Assets._Inventory.New
{
    public delegate void InventoryStatChangeHandler(Statistics statistics);
}
