using System;
using System.Collections.Generic;
using Assets._Common;
using Assets._Inventory.New;

namespace Assets._Inventory
{
    /// <summary>
    /// The bonus a pair of items gives when held together (ItemType.Synergy).
    /// </summary>
    [Serializable]
    public class Synergy : Item, ISynergyPattern
    {
        public Id SynergyItemId { get; set; }

        public KeyValuePair<Id, Id> Pattern { get; set; }
    }
}
