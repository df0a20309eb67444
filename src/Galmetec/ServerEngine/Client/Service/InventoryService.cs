using System.Collections.Generic;
using Galmetec.ServerEngine.Client.Communication;
using Galmetec.ServerEngine.Client.Model;

namespace Galmetec.ServerEngine.Client.Service
{
    /// <summary>
    /// The logged-in player's inventory. Every call blocks; null means the call failed.
    /// </summary>
    public class InventoryService : ServiceBase
    {
        public InventoryService() : base("Inventory")
        {
        }

        public InventoryContent GetInventory()
        {
            return InventoryContent.FromWire(Call("GetInventory", null) as Dictionary<string, object>);
        }

        public List<Item> GetOverflowItems()
        {
            object result;
            if (!TryCall("GetOverflowItems", null, out result))
                return null;
            return Item.ListFromWire(result);
        }

        /// <summary>
        /// Sends the places of the given items; the server refuses the whole save when two items
        /// would overlap. Returns the inventory as saved.
        /// </summary>
        public InventoryContent SaveItemsPosition(List<Item> items)
        {
            List<object> moves = new List<object>();
            foreach (Item item in items)
                moves.Add(Args("Id", item.Id, "PageNo", item.PageNo, "PosX", item.PosX, "PosY", item.PosY));
            return InventoryContent.FromWire(Call("SaveItemsPosition", Args("Items", moves)) as Dictionary<string, object>);
        }

        /// <summary>Destroys the item; returns the reagents it gave.</summary>
        public List<Reagent> SalvageItem(int itemId)
        {
            object result;
            if (!TryCall("SalvageItem", Args("ItemId", itemId), out result))
                return null;
            return Reagent.ListFromWire(result);
        }
    }
}
