using System;
using System.Collections.Generic;
using Assets._Common;
using Assets._Controllable.BasicEntity;
using Assets._Controller.Dispatcher;
using Assets._Shop;
using Pathfinding.Serialization.JsonFx;
using UnityEngine;

namespace Assets._Inventory.New
{
    /// <summary>
    /// An item a hero buys and uses in game. Its active skill is created for the buyer in
    /// Initialize and removed in Terminate; using the item casts that skill.
    /// </summary>
    [Serializable]
    public class Item : BaseItem, IItem
    {
        public int Price { get; set; }
        public Id ActiveSkillId { get; set; }

        /// <summary>
        /// Seconds between two uses of this item kind.
        /// </summary>
        public float Cooldown { get; set; }

        public ItemColor ItemColor { get; set; }
        public List<Id> ParentIds { get; set; }
        public List<Id> ChildrenIds { get; set; }

        [JsonIgnore]
        public Skill ActiveSkill { get; private set; }

        public override void Initialize(IAttackerControllable buyer)
        {
            if (ActiveSkill == null && ActiveSkillId != null && !string.IsNullOrEmpty(ActiveSkillId.Value))
            {
                ActiveSkill = SkillManager.CreateSkill(ActiveSkillId.Value, buyer);
            }
        }

        public override void Terminate()
        {
            if (ActiveSkill != null)
            {
                SkillManager.instance.DestroySkill(ActiveSkill);
                ActiveSkill = null;
            }
        }

        /// <summary>
        /// Casts the active skill: at the given target when there are skill params, else without
        /// a target. An item without an active skill does nothing.
        /// </summary>
        public void Use(IAttackerControllable attacker, SkillParams skillParams = null)
        {
            if (ActiveSkill == null)
            {
                Initialize(attacker);
            }
            if (ActiveSkill == null)
            {
                return;
            }
            if (skillParams == null)
            {
                ActiveSkill.Activate();
            }
            else
            {
                ActiveSkill.Activate(skillParams);
            }
        }

        /// <summary>
        /// A copy without the original's skill; the copy creates its own when initialized.
        /// </summary>
        public new IItem ShallowCopy()
        {
            return (IItem)CopyItem();
        }

        protected override BaseItem CopyItem()
        {
            Item copy = (Item)MemberwiseClone();
            copy.ActiveSkill = null;
            return copy;
        }

        /// <summary>
        /// Usable while the inventory's items are not locked and the item kind's cooldown has
        /// passed since its last use.
        /// </summary>
        public bool CanBeUsed(IInventory<ISlot<IBaseItem>> inventory)
        {
            if (inventory == null || inventory.ItemsLocked)
            {
                return false;
            }
            return Time.time - inventory.GetLastActivationTime(Id) >= Cooldown;
        }
    }
}
