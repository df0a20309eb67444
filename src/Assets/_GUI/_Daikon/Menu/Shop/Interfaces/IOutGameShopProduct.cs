/*
 * Base contract for out-game shop entries, extended by IOutGameShopHero and IOutGameShopItem, so
 * UI code can handle either one through this type.
 */
using Galmetec.ServerEngine.Client.Model;
using UnityEngine;

namespace Assets._GUI._Daikon.Menu.Shop.Interfaces
{
    public interface IOutGameShopProduct
    {
        string GetProductDefID();
        string GetProductName();
        string GetProductDescription();
        EquipmentItemProficiencyTier GetProficiencyTier();
        Vector2 Size { get; }
    }
}
