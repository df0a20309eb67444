using System.Collections.Generic;
using Galmetec.ServerEngine.Client.Communication;

namespace Galmetec.ServerEngine.Client.Model
{
    /// <summary>The inventory as the server sends it: page count, items and overflow.</summary>
    public class InventoryContent
    {
        public int PagesCount { get; set; }

        public List<Item> Items { get; set; }

        public List<Item> OverflowItems { get; set; }

        internal static InventoryContent FromWire(Dictionary<string, object> d)
        {
            if (d == null)
                return null;
            InventoryContent content = new InventoryContent();
            content.PagesCount = Wire.GetInt(d, "PagesCount");
            content.Items = Item.ListFromWire(Wire.Get(d, "Items"));
            content.OverflowItems = Item.ListFromWire(Wire.Get(d, "OverflowItems"));
            return content;
        }
    }
}
