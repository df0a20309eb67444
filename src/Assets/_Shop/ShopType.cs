/*
 * Kinds of shop: Base is 0, Field is 1 and Chest is 2.
 */
namespace Assets._Shop
{
    public enum ShopType
    {
        Base,
        Field,
        Chest
    }
}
