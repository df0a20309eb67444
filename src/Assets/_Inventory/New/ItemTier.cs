/*
 * Item tier levels: None, Basic, Advanced and Peak, numbered 0 to 3.
 */
namespace Assets._Inventory.New
{
    public enum ItemTier
    {
        None,
        Basic,
        Advanced,
        Peak
    }
}
