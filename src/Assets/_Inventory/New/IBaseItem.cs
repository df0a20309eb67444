/*
 * Core contract for inventory items: identity, display text and icon, Statistics, classification
 * by type, tier and shop category, stackability and passive skill ids. Initialize takes the buying
 * controllable and Terminate ends the item's use. IItem extends this contract with price, cooldown
 * and use, and ShallowCopy gives a copy typed as the base item.
 */
using System.Collections.Generic;
using Assets._Common;
using Assets._Controllable.BasicEntity;
using Assets._Shop;
using UnityEngine;

namespace Assets._Inventory.New
{
    public interface IBaseItem
    {
        void Initialize(IAttackerControllable buyer);
        void Terminate();
        Id Id { get; }
        string Name { get; }
        string Description { get; }
        string IconName { get; }
        Texture2D Icon { get; }
        Statistics Statistics { get; }
        ItemType ItemType { get; }
        ItemTier ItemTier { get; }
        ShopCategory ShopCategory { get; }
        bool Stackable { get; }
        List<Id> PassiveSkillsIds { get; }
        string ToString();
        IBaseItem ShallowCopy();
    }
}
