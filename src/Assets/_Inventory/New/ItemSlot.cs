using Assets._Common;
using Assets._Controllable.BasicEntity;
using Assets._Shop;

namespace Assets._Inventory.New
{
    /// <summary>
    /// One inventory place. It takes items of its type, tier (None: any tier) and shop category
    /// (None: any category); a stackable item fills it up to Capacity copies of the same id.
    /// </summary>
    public class ItemSlot : ISlot<IBaseItem>
    {
        private IBaseItem item;
        private int count;

        public ItemSlot(int id, ItemType acceptableItemType, ItemTier acceptableItemTier = ItemTier.None, ShopCategory shopCategory = ShopCategory.None, int capacity = 1)
        {
            Id = id;
            AcceptableItemType = acceptableItemType;
            AcceptableItemTier = acceptableItemTier;
            ShopCategory = shopCategory;
            Capacity = capacity;
        }

        public int Id { get; set; }

        public Id ItemId
        {
            get { return item != null ? item.Id : null; }
        }

        public float LastActivationTime { get; set; }

        public ItemType AcceptableItemType { get; private set; }
        public ItemTier AcceptableItemTier { get; private set; }
        public ShopCategory ShopCategory { get; private set; }

        /// <summary>
        /// The held item as an in-game Item; null when empty or holding another kind.
        /// </summary>
        public Item Item
        {
            get { return item as Item; }
        }

        IBaseItem ISlot<IBaseItem>.Item
        {
            get { return item; }
        }

        public int Count
        {
            get { return count; }
        }

        public int Capacity { get; private set; }

        public ISlot<IBaseItem> ChildSlot { get; set; }
        public ISlot<IBaseItem> ParentSlot { get; set; }

        /// <summary>
        /// Replaces the content with count copies of the item (nothing for a null item or a count
        /// below 1) and returns what was held before. The same item kind keeps its instance.
        /// </summary>
        public IBaseItem ModifyItem(IBaseItem newItem, IAttackerControllable buyer, int newCount)
        {
            IBaseItem previous = item;
            if (newItem == null || newCount < 1)
            {
                Clear();
                return previous;
            }
            if (item != null && item.Id == newItem.Id)
            {
                count = newCount;
                return previous;
            }
            Clear();
            item = newItem;
            item.Initialize(buyer);
            count = newCount;
            return previous;
        }

        public bool PutItem(IBaseItem newItem, IAttackerControllable buyer)
        {
            if (!CheckIfCanPutItem(newItem, buyer))
            {
                return false;
            }
            if (item == null)
            {
                item = newItem;
                item.Initialize(buyer);
                count = 1;
            }
            else
            {
                count++;
            }
            return true;
        }

        /// <summary>
        /// Takes one copy out; the item leaves the slot (and is terminated) with its last copy.
        /// </summary>
        public IBaseItem PopItem()
        {
            if (item == null)
            {
                return null;
            }
            IBaseItem popped = item;
            count--;
            if (count <= 0)
            {
                Clear();
            }
            return popped;
        }

        public bool IsFull()
        {
            return item != null && count >= Capacity;
        }

        public void Clear()
        {
            if (item != null)
            {
                item.Terminate();
            }
            item = null;
            count = 0;
        }

        public bool CheckIfCanPutItem(IBaseItem newItem, IAttackerControllable buyer)
        {
            if (newItem == null || !Accepts(newItem))
            {
                return false;
            }
            if (item == null)
            {
                return true;
            }
            return item.Id == newItem.Id && item.Stackable && count < Capacity;
        }

        private bool Accepts(IBaseItem newItem)
        {
            return newItem.ItemType == AcceptableItemType
                && (AcceptableItemTier == ItemTier.None || AcceptableItemTier == newItem.ItemTier)
                && (ShopCategory == ShopCategory.None || ShopCategory == newItem.ShopCategory);
        }

        public override string ToString()
        {
            return Id + ": " + (item != null ? item.Id + " x" + count : "empty");
        }
    }
}
