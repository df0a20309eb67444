/*
 * Shop product contract for a hero, which adds a way to get its entity name.
 */
using Assets._GUI._Daikon.Menu.Shop.Interfaces;

namespace Assets._GUI._Daikon.Menu.Shop.Interfaces
{
    public interface IOutGameShopHero : IOutGameShopProduct
    {
        string GetEntityName();
    }
}
