/*
 * Wraps a BaseInventory behind IInventory for a hero sender and records slot changes for
 * replication. Changing calls run on the inventory first and then pass the touched slots to
 * UpdateSlot, which stores one table per slot in modified. HeroSender.UpdateModified forwards that
 * table when it is non-empty. GetAllSlots builds a full snapshot in the same shape, and the other
 * members go straight to the inventory.
 */
using ExitGames.Client.Photon;
using System.Collections.Generic;
using Assets._Network.Codes;
using Assets._Inventory;
using Assets._Inventory.New;
using Assets._Network.Sender.BasicEntity;
using Assets._Common;
using Assets._Debug;

namespace Assets._Network.Sender.NewInventory
{
    public class InventorySender : IInventory<ISlot<IBaseItem>>
    {
        /// <summary>
        /// Pending changes keyed by slot id. Each value is a table with the item id value under key
        /// 9 and the count under key 10, and a later write to the same slot replaces its entry. It
        /// stays null when the constructor got a null inventory.
        /// </summary>
        internal Hashtable modified;

        /// <summary>
        /// True only for a non-null inventory; UpdateSlot and GetAllSlots check it before touching
        /// modified or the slots.
        /// </summary>
        private readonly bool enabled;

        public InventorySender(BaseInventory inventory, HeroSender heroSender)
        {
            Inventory = inventory;
            if (inventory != null)
            {
                inventory._owner = heroSender;
                modified = new Hashtable();
                enabled = true;
            }
            else
            {
                DebugManager.LogError("Inventory is null!");
            }
        }

        public BaseInventory Inventory { get; private set; }

        public void UpdateSlot(ISlot<IBaseItem> slot)
        {
            if (!enabled) return;
            Hashtable table = new Hashtable();
            // A slot without an item id gets an empty string in place of the id value.
            table[(byte)9] = slot.ItemId != null ? slot.ItemId.Value : string.Empty;
            table[(byte)10] = slot.Count;
            modified[slot.Id] = table;
        }

        /// <summary>
        /// Except changing weapon, inventory change should be marked with:  OnPropertyChanged( EntityProperty.Inventory, _inventorySender.modified)
        /// </summary>
        public void UpdateAllSlots()
        {
            foreach (ISlot<IBaseItem> slot in Inventory.Slots)
            {
                this.UpdateSlot(slot);
            }
        }

        /// <summary>
        /// Returns table with all inventory slots
        /// </summary>
        /// <returns></returns>
        public Hashtable GetAllSlots()
        {
            Hashtable allTables = new Hashtable();
            if (!enabled)
            {
                return allTables;
            }
            // Fresh snapshot, independent of modified; for example, three slots give three entries
            // keyed by their slot ids.
            foreach (ISlot<IBaseItem> slot in Inventory.Slots)
            {
                Hashtable table = new Hashtable();
                table[(byte)9] = slot.ItemId != null ? slot.ItemId.Value : string.Empty;
                table[(byte)10] = slot.Count;
                allTables[slot.Id] = table;
            }

            return allTables;
        }

        public int Capacity
        {
            get { return Inventory.Capacity; }
        }

        public bool SwitchSlots(ISlot<IBaseItem> slotId1, ISlot<IBaseItem> slotId2)
        {
            bool switched = Inventory.SwitchSlots(slotId1, slotId2);
            // Both slots are recorded whether or not the switch succeeded.
            this.UpdateSlot(slotId1);
            this.UpdateSlot(slotId2);
            return switched;
        }

        public ISlot<IBaseItem> AddItem(IBaseItem item)
        {
            ISlot<IBaseItem> slot = Inventory.AddItem(item);
            // Only a returned slot that now holds an item is recorded. Otherwise a warning is
            // logged and the slot, possibly null, is still returned.
            if (slot != null && slot.Item != null)
            {
                this.UpdateSlot(slot);
            }
            else
            {
                DebugManager.LogWarning("Cannot add item!");
            }
            return slot;
        }

        public bool RemoveItem(int slotId)
        {
            bool removed = Inventory.RemoveItem(slotId);
            // The slot is fetched again after removal, so the recorded entry shows its current
            // item and count even when nothing was removed.
            this.UpdateSlot(Inventory.GetSlot(slotId));
            return removed;
        }

        public void Clear()
        {
            Inventory.Clear();
            // Every slot is marked, since clearing may have changed any of them.
            this.UpdateAllSlots();
        }

        /// <summary>
        /// This and the members below only forward to the inventory and record nothing in modified,
        /// the Slots and ItemsLocked setters included.
        /// </summary>
        public void UpdateProperties(Hashtable hashtable)
        {
            Inventory.UpdateProperties(hashtable);
        }

        public ISlot<IBaseItem> GetSlotByItemId(Id id)
        {
            return Inventory.GetSlotByItemId(id);
        }

        public ISlot<IBaseItem> GetSlotByAcceptableItemId(Id id)
        {
            return Inventory.GetSlotByAcceptableItemId(id);
        }

        public ISlot<IBaseItem> GetSlot(int slotId)
        {
            return Inventory.GetSlot(slotId);
        }

        public List<ISlot<IBaseItem>> GetSlotsByCategory(Assets._Shop.ShopCategory shopCategory)
        {
            return Inventory.GetSlotsByCategory(shopCategory);
        }

        public List<ISlot<IBaseItem>> Slots
        {
            get { return Inventory.Slots; }
            set { Inventory.Slots = value; }
        }

        public string ToString()
        {
            return Inventory.ToString();
        }

        public void SetLastActivationTime(Id itemId, float lastActivationTime)
        {
            Inventory.SetLastActivationTime(itemId, lastActivationTime);
        }

        public float GetLastActivationTime(Id itemId)
        {
            return Inventory.GetLastActivationTime(itemId);
        }

        public ISlot<IBaseItem> CanAddItem(IBaseItem item)
        {
            return Inventory.CanAddItem(item);
        }

        public Statistics ItemStats
        {
            get { return Inventory.ItemStats; }
        }

        public bool ItemsLocked
        {
            get
            {
                return Inventory.ItemsLocked;
            }
            set
            {
                Inventory.ItemsLocked = value;
            }
        }
    }
}
