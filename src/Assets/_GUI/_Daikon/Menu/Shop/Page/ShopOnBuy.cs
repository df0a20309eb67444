/*
 * Callback type for a shop purchase, carrying a description, cost, currency and whether reagents
 * were used.
 */
namespace Assets._GUI._Daikon.Menu.Shop.Page
{
    public delegate void ShopOnBuy(string description, float cost, string currency, bool usedReagents);
}
