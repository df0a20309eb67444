/*
 * Callback type for a click on a shop champion button.
 */
namespace Assets._GUI._Daikon.Menu.Shop
{
    public delegate void ShopButtonChampionClicked(UIShopButtonChampion button);
}
