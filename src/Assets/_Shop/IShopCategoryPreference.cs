/*
 * Pricing settings for one category: lists of price increases for synergy items and coating
 * synergy items.
 */
using System.Collections.Generic;

namespace Assets._Shop
{
    public interface IShopCategoryPreference
    {
        ShopCategory ShopCategory { get; }
        List<float> SynergyItemPricesIncrease { get; }
        List<float> CoatingSynergyItemPricesIncrease { get; }
    }
}
