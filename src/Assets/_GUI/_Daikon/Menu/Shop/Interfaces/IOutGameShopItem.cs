/*
 * Shop product contract for an item, which adds its size, texture, asset name and hero definition
 * id.
 */
using UnityEngine;

namespace Assets._GUI._Daikon.Menu.Shop.Interfaces
{
    public interface IOutGameShopItem:IOutGameShopProduct
    {
        Vector2 GetItemSize();
        Texture2D GetTexture();
        string GetAssetName();
        string GetHeroDefId();
    }
}
