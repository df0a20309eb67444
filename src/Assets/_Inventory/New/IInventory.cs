/*
 * Generic slot inventory over slot type T. Items are added, removed by slot id, swapped between
 * slots, and looked up by item id, acceptable id or shop category. It also tracks item activation
 * times, combined ItemStats and a lock flag, and takes state from a Photon Hashtable.
 */
using System.Collections.Generic;
using Assets._Common;
using Assets._Shop;
using ExitGames.Client.Photon;
using UnityEngine;

namespace Assets._Inventory.New
{
    public interface IInventory<T>
    {
        int Capacity { get; }
        bool SwitchSlots(T slot1, T slot2);
        T AddItem(IBaseItem item);
        bool RemoveItem(int slotId);
        void Clear();
        
        void UpdateProperties(Hashtable hashtable);

        T GetSlotByItemId(Id id);
        T GetSlotByAcceptableItemId(Id id);
        T GetSlot(int slotId);
        List<T> GetSlotsByCategory(ShopCategory shopCategory);

        List<T> Slots { get; set; }

        void SetLastActivationTime(Id itemId, float lastActivationTime);
        float GetLastActivationTime(Id itemId);

        /// <summary>
        /// Returns a concrete ISlot&lt;IBaseItem&gt;, not T as the other lookups do.
        /// </summary>
        ISlot<IBaseItem> CanAddItem(IBaseItem item);
        
        Statistics ItemStats { get; }

        bool ItemsLocked { get; set; }
    }
}
