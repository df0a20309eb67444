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
        /// Sends the places of the given items and the items the heroes wear; the server refuses
        /// the whole save when two items would overlap or a hero can't wear an item. Returns the
        /// inventory as saved.
        /// </summary>
        public InventoryContent SaveItemsPosition(List<Item> items, List<Hero> heroes)
        {
            List<object> moves = new List<object>();
            foreach (Item item in items)
                moves.Add(Args("Id", item.Id, "PageNo", item.PageNo, "PosX", item.PosX, "PosY", item.PosY));
            foreach (Hero hero in heroes)
            {
                foreach (Item item in hero.EquippedItems)
                    moves.Add(Args("Id", item.Id, "PageNo", item.PageNo, "PosX", item.PosX, "PosY", item.PosY, "EquippedBy", hero.HeroDefId));
            }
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
