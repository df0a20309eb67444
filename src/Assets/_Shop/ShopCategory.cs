/*
 * Byte-backed shop categories: None is 0, then Potions at 1 through Talisman at 6.
 */
namespace Assets._Shop
{
    public enum ShopCategory : byte
    {
        None,
        Potions,
        Traps,
        Bombs,
        Weapon,
        Garment,
        Talisman
    }
}
