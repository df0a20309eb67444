using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets._Common;
using Assets._Controllable.BasicEntity;
using Assets._Shop;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace Assets._Inventory.New
{
    /// <summary>
    /// A hero's set of item slots. Every change of content recomputes ItemStats (the sum of the
    /// held items' stats, one per copy) and reports it through OnInventoryStatChanged.
    /// </summary>
    public abstract class BaseInventory : IInventory<ISlot<IBaseItem>>
    {
        /// <summary>
        /// Network keys of a slot's entry, as InventorySender writes them.
        /// </summary>
        private const byte ItemIdKey = 9;
        private const byte CountKey = 10;

        public IHeroControllable _owner;

        public InventoryStatChangeHandler OnInventoryStatChanged;

        private readonly Dictionary<Id, float> lastActivationTimes = new Dictionary<Id, float>();

        protected BaseInventory(IHeroControllable owner, int capacity)
        {
            _owner = owner;
            Capacity = capacity;
            Slots = new List<ISlot<IBaseItem>>();
            for (int i = 0; i < capacity; i++)
            {
                Slots.Add(CreateSlot(i));
            }
            ItemStats = new Statistics().Initialize();
        }

        /// <summary>
        /// The empty slot the inventory starts with at each index.
        /// </summary>
        protected abstract ISlot<IBaseItem> CreateSlot(int slotId);

        public int Capacity { get; private set; }

        public List<ISlot<IBaseItem>> Slots { get; set; }

        public bool ItemsLocked { get; set; }

        public Statistics ItemStats { get; private set; }

        private IAttackerControllable Buyer
        {
            get { return _owner; }
        }

        /// <summary>
        /// Puts the item in the first slot that takes it (a slot already stacking it first);
        /// null when none does.
        /// </summary>
        public ISlot<IBaseItem> AddItem(IBaseItem item)
        {
            ISlot<IBaseItem> slot = CanAddItem(item);
            if (slot == null || !slot.PutItem(item, Buyer))
            {
                return null;
            }
            OnContentChanged();
            return slot;
        }

        public ISlot<IBaseItem> CanAddItem(IBaseItem item)
        {
            if (item == null)
            {
                return null;
            }
            ISlot<IBaseItem> stacking = Slots.FirstOrDefault(s => s.Item != null && s.CheckIfCanPutItem(item, Buyer));
            return stacking ?? Slots.FirstOrDefault(s => s.CheckIfCanPutItem(item, Buyer));
        }

        /// <summary>
        /// Takes one copy out of the slot; false for an unknown or empty slot.
        /// </summary>
        public bool RemoveItem(int slotId)
        {
            ISlot<IBaseItem> slot = GetSlot(slotId);
            if (slot == null || slot.Item == null)
            {
                return false;
            }
            slot.PopItem();
            OnContentChanged();
            return true;
        }

        /// <summary>
        /// Swaps the contents of two slots when each takes the other's item; an empty side is
        /// always taken.
        /// </summary>
        public bool SwitchSlots(ISlot<IBaseItem> slot1, ISlot<IBaseItem> slot2)
        {
            if (slot1 == null || slot2 == null || slot1 == slot2)
            {
                return false;
            }
            IBaseItem item1 = slot1.Item;
            IBaseItem item2 = slot2.Item;
            int count1 = slot1.Count;
            int count2 = slot2.Count;
            if ((item1 != null && !Takes(slot2, item1)) || (item2 != null && !Takes(slot1, item2)))
            {
                return false;
            }
            slot1.ModifyItem(null, Buyer, 0);
            slot2.ModifyItem(null, Buyer, 0);
            slot1.ModifyItem(item2 != null ? item2.ShallowCopy() : null, Buyer, count2);
            slot2.ModifyItem(item1 != null ? item1.ShallowCopy() : null, Buyer, count1);
            OnContentChanged();
            return true;
        }

        private bool Takes(ISlot<IBaseItem> slot, IBaseItem item)
        {
            return slot.AcceptableItemType == item.ItemType
                && (slot.AcceptableItemTier == ItemTier.None || slot.AcceptableItemTier == item.ItemTier)
                && (slot.ShopCategory == ShopCategory.None || slot.ShopCategory == item.ShopCategory);
        }

        public void Clear()
        {
            foreach (ISlot<IBaseItem> slot in Slots)
            {
                slot.Clear();
            }
            OnContentChanged();
        }

        /// <summary>
        /// Takes the slot entries sent by InventorySender (slot id: item id and count); an empty
        /// item id empties the slot.
        /// </summary>
        public void UpdateProperties(Hashtable hashtable)
        {
            if (hashtable == null)
            {
                return;
            }
            foreach (object key in new ArrayList(hashtable.Keys))
            {
                ISlot<IBaseItem> slot = GetSlot(System.Convert.ToInt32(key));
                IDictionary entry = hashtable[key] as IDictionary;
                if (slot == null || entry == null)
                {
                    continue;
                }
                string itemId = entry[ItemIdKey] as string;
                int count = entry[CountKey] != null ? System.Convert.ToInt32(entry[CountKey]) : 0;
                if (string.IsNullOrEmpty(itemId) || count < 1)
                {
                    slot.ModifyItem(null, Buyer, 0);
                    continue;
                }
                IBaseItem item = slot.Item != null && slot.Item.Id == new Id(itemId)
                    ? slot.Item
                    : PersistentSingleton<InitDataManager>.instance.GetItemCopyById(new Id(itemId));
                slot.ModifyItem(item, Buyer, count);
            }
            OnContentChanged();
        }

        public ISlot<IBaseItem> GetSlotByItemId(Id id)
        {
            return Slots.FirstOrDefault(s => s.ItemId != null && s.ItemId == id);
        }

        /// <summary>
        /// The first slot that would take the item with this id.
        /// </summary>
        public ISlot<IBaseItem> GetSlotByAcceptableItemId(Id id)
        {
            IBaseItem item = PersistentSingleton<InitDataManager>.instance.GetItemById(id);
            return item == null ? null : Slots.FirstOrDefault(s => Takes(s, item));
        }

        public ISlot<IBaseItem> GetSlot(int slotId)
        {
            return Slots.FirstOrDefault(s => s.Id == slotId);
        }

        public List<ISlot<IBaseItem>> GetSlotsByCategory(ShopCategory shopCategory)
        {
            return Slots.Where(s => s.ShopCategory == shopCategory).ToList();
        }

        /// <summary>
        /// Kept per item kind, so moving or rebuying an item keeps its cooldown.
        /// </summary>
        public void SetLastActivationTime(Id itemId, float lastActivationTime)
        {
            if (itemId == null)
            {
                return;
            }
            lastActivationTimes[itemId] = lastActivationTime;
            foreach (ISlot<IBaseItem> slot in Slots.Where(s => s.ItemId == itemId))
            {
                slot.LastActivationTime = lastActivationTime;
            }
        }

        /// <summary>
        /// Negative infinity for an item kind never used.
        /// </summary>
        public float GetLastActivationTime(Id itemId)
        {
            float time;
            return itemId != null && lastActivationTimes.TryGetValue(itemId, out time) ? time : float.NegativeInfinity;
        }

        private void OnContentChanged()
        {
            Statistics stats = new Statistics().Initialize();
            foreach (ISlot<IBaseItem> slot in Slots)
            {
                if (slot.Item == null || slot.Item.Statistics == null)
                {
                    continue;
                }
                for (int i = 0; i < slot.Count; i++)
                {
                    stats = Statistics.SumStats(stats, slot.Item.Statistics, true);
                }
            }
            ItemStats = stats;
            if (OnInventoryStatChanged != null)
            {
                OnInventoryStatChanged(ItemStats);
            }
        }

        public override string ToString()
        {
            return GetType().Name + " (" + Capacity + "): " + string.Join(", ", Slots.Select(s => s.ToString()).ToArray());
        }
    }
}
