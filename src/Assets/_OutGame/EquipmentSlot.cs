using System;
using System.Linq;
using Galmetec.ServerEngine.Client.Model;

namespace Assets._OutGame
{
    /// <summary>
    /// A place in the equipment menu that takes items of one type: the slot control (for the
    /// inventory, ItemType None, the control holding one child per page) and the mark shown while
    /// it is empty. An item the hero wears lies beside the slot, in the slot's parent.
    /// </summary>
    [Serializable]
    public class EquipmentSlot
    {
        public EquipmentItemType ItemType;
        public dfControl Slot;
        public dfControl Mark;

        /// <summary>True while an item the hero wears lies in this slot.</summary>
        public bool IsEquipped
        {
            get { return Slot != null && Slot.Parent != null && Slot.Parent.GetComponentsInChildren<InventoryDragableItem>().Any(item => item.equippedSlot == this); }
        }
    }
}
