using System;
using Assets._Inventory.New;

namespace Assets._Inventory
{
    /// <summary>
    /// An item that takes part in synergies (ItemType.SynergyItem).
    /// </summary>
    [Serializable]
    public class SynergyItem : Item
    {
    }
}
