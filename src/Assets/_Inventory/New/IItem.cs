/*
 * Usable and purchasable item that extends IBaseItem with a price, an active skill, a cooldown, a
 * color and parent and child item ids, plus a check against an inventory before use.
 */
using System.Collections.Generic;
using Assets._Common;
using Assets._Controllable.BasicEntity;
using Assets._Controller.Dispatcher;
using Assets._Shop;

namespace Assets._Inventory.New
{
    public interface IItem: IBaseItem
    {
        int Price { get; set; }
        Id ActiveSkillId { get; set; }
        float Cooldown { get; }
        ItemColor ItemColor { get; }

        List<Id> ParentIds { get; set; }
        List<Id> ChildrenIds { get; set; }

        void Use(IAttackerControllable attacker, SkillParams skillParams = null);
        /// <summary>
        /// Hides IBaseItem.ShallowCopy with new, so a caller holding an IItem gets an IItem copy
        /// without a cast, while calls through IBaseItem still use the base member.
        /// </summary>
        new IItem ShallowCopy();
        bool CanBeUsed(IInventory<ISlot<IBaseItem>> inventory); 
    }
}
