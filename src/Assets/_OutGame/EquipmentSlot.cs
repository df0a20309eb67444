using System;
using Galmetec.ServerEngine.Client.Model;

namespace Assets._OutGame
{
    /// <summary>
    /// A place in the equipment menu that takes items of one type: the slot control that holds
    /// them (one child per inventory page), and the mark shown while it is empty. Equipment slots
    /// (IsEquipped) hold what the hero wears; the others are inventory pages (ItemType None).
    /// </summary>
    [Serializable]
    public class EquipmentSlot
    {
        public EquipmentItemType ItemType;
        public dfControl Slot;
        public dfControl Mark;
        public bool IsEquipped;
    }
}
