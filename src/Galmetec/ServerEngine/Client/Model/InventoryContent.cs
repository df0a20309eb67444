/*
 * Holds one inventory snapshot built from a parsed JSON dictionary. FromWire reads the page count
 * and the item and overflow lists, then groups the worn items into lists per hero, keyed by each
 * entry's EquippedBy value. Inventory.Apply copies these into the live inventory and looks each
 * hero up by HeroDefId.
 */
using System.Collections.Generic;
using Galmetec.ServerEngine.Client.Communication;

namespace Galmetec.ServerEngine.Client.Model
{
    /// <summary>
    /// The inventory as the server sends it: page count, items, overflow, and the items the
    /// heroes wear, by hero DefId.
    /// </summary>
    public class InventoryContent
    {
        /// <summary>
        /// Taken as sent; Inventory.Apply raises values below 1 to one page.
        /// </summary>
        public int PagesCount { get; set; }

        public List<Item> Items { get; set; }

        public List<Item> OverflowItems { get; set; }

        public Dictionary<string, List<Item>> EquippedItems { get; set; }

        internal static InventoryContent FromWire(Dictionary<string, object> d)
        {
            if (d == null)
                return null;
            InventoryContent content = new InventoryContent();
            content.PagesCount = Wire.GetInt(d, "PagesCount");
            content.Items = Item.ListFromWire(Wire.Get(d, "Items"));
            content.OverflowItems = Item.ListFromWire(Wire.Get(d, "OverflowItems"));
            // Created here on every call, so it is empty rather than null when no hero wears
            // anything.
            content.EquippedItems = new Dictionary<string, List<Item>>();
            // Each entry is a whole item record plus an EquippedBy field; a hero's first entry
            // creates its list, and later entries are appended in the order sent.
            foreach (Dictionary<string, object> worn in Wire.DictList(Wire.Get(d, "EquippedItems")))
            {
                string hero = Wire.GetString(worn, "EquippedBy");
                if (!content.EquippedItems.ContainsKey(hero))
                    content.EquippedItems[hero] = new List<Item>();
                content.EquippedItems[hero].Add(Item.FromWire(worn));
            }
            return content;
        }
    }
}
