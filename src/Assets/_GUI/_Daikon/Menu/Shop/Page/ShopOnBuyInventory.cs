/*
 * Purchase callback with the same data as ShopOnBuy but no description: cost, currency and reagent
 * flag.
 */
namespace Assets._GUI._Daikon.Menu.Shop.Page
{
    public delegate void ShopOnBuyInventory(float cost, string currency, bool usedReagents); 
}
