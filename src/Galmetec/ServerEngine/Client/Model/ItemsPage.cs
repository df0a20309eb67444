/*
 * Pairs one page number with the items on it; the list starts empty and callers add to it in
 * place.
 */
using System.Collections.Generic;

namespace Galmetec.ServerEngine.Client.Model
{
    /// <summary>The items lying on one inventory page.</summary>
    public class ItemsPage
    {
        public ItemsPage(int pageNo)
        {
            PageNo = pageNo;
            Items = new List<Item>();
        }

        public int PageNo { get; private set; }

        public List<Item> Items { get; private set; }
    }
}
