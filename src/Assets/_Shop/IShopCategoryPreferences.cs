/*
 * Collection of category preferences, with lookup by ShopCategory, add, remove by category, clear
 * and count.
 */
namespace Assets._Shop
{
    public interface IShopCategoryPreferences
    {
        IShopCategoryPreference GetPreference(ShopCategory shopCategory);
        bool AddPreference(IShopCategoryPreference preference);
        void RemovePreference(ShopCategory shopCategory);
        void Clear();
        int Count { get; }
    }
}
