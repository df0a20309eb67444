/*
 * Item categories, where Item is 0, so an unset ItemType reads as Item.
 */
namespace Assets._Inventory.New
{
    public enum ItemType
    {
        Item,
        Mutagen,
        ConsumableItem,
        CoatingSynergyItem,
        SynergyItem,
        Synergy
    }
}
