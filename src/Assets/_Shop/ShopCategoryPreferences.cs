using System.Collections.Generic;

namespace Assets._Shop
{
    /// <summary>
    /// A shop's pricing preferences, one per shop category.
    /// </summary>
    public class ShopCategoryPreferences : IShopCategoryPreferences
    {
        private readonly Dictionary<ShopCategory, IShopCategoryPreference> preferences = new Dictionary<ShopCategory, IShopCategoryPreference>();

        /// <summary>
        /// Null for a category without a preference.
        /// </summary>
        public IShopCategoryPreference GetPreference(ShopCategory shopCategory)
        {
            IShopCategoryPreference preference;
            return preferences.TryGetValue(shopCategory, out preference) ? preference : null;
        }

        /// <summary>
        /// False when the category already has one.
        /// </summary>
        public bool AddPreference(IShopCategoryPreference preference)
        {
            if (preference == null || preferences.ContainsKey(preference.ShopCategory))
            {
                return false;
            }
            preferences.Add(preference.ShopCategory, preference);
            return true;
        }

        public void RemovePreference(ShopCategory shopCategory)
        {
            preferences.Remove(shopCategory);
        }

        public void Clear()
        {
            preferences.Clear();
        }

        public int Count
        {
            get { return preferences.Count; }
        }
    }
}
