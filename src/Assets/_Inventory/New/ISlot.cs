/*
 * Single inventory slot holding items of type T with a count and a capacity, and limited by
 * acceptable item type, tier and shop category. Each slot can link to a parent slot and a child
 * slot, and it stores when its item was last activated.
 */
using Assets._Common;
using Assets._Shop;
using Assets._Controllable.BasicEntity;

namespace Assets._Inventory.New
{
    public interface ISlot<T>
    {
        int Id { get; set; }
        Id ItemId { get; }

        float LastActivationTime { get; set; }

        ItemType AcceptableItemType { get; }
        ItemTier AcceptableItemTier { get; }
        ShopCategory ShopCategory { get; }

        T Item { get; }
        int Count { get; }
        int Capacity { get; }

        T ModifyItem(T item, IAttackerControllable buyer, int count);
        bool PutItem(T item, IAttackerControllable buyer);
        T PopItem();
        bool IsFull();
        void Clear();

        ISlot<T> ChildSlot { get; set; }
        ISlot<T> ParentSlot { get; set; }

        bool CheckIfCanPutItem(IBaseItem item, IAttackerControllable buyer);
    }
}
