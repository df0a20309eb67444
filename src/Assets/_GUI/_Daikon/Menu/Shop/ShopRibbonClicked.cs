/*
 * Callback type that receives the UIShopSkinsRibbonItem that was clicked.
 */
namespace Assets._GUI._Daikon.Menu.Shop
{
    public delegate void ShopRibbonClicked(UIShopSkinsRibbonItem product);
}
