using System.Collections.Generic;
using Assets._Common;
using Assets._Shop;

namespace Assets._Controllable._EntityPreferences
{
    /// <summary>
    /// The item a hero has chosen for each shop category (its potion, its bomb).
    /// </summary>
    public class HeroItemPreferences
    {
        private readonly Dictionary<ShopCategory, Id> items = new Dictionary<ShopCategory, Id>();

        /// <summary>
        /// A later choice for the same category replaces the earlier one.
        /// </summary>
        public void AddItem(ShopCategory category, Id itemId)
        {
            items[category] = itemId;
        }

        /// <summary>
        /// Null when nothing is chosen for the category.
        /// </summary>
        public Id GetItem(ShopCategory category)
        {
            Id itemId;
            return items.TryGetValue(category, out itemId) ? itemId : null;
        }

        public IEnumerable<ShopCategory> Keys
        {
            get { return items.Keys; }
        }
    }
}
