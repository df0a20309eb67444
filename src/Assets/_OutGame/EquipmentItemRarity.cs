/*
 * Equipment rarity kinds: Random is 0, Set is 1 and Unique is 2.
 */
namespace Assets._OutGame
{
    public enum EquipmentItemRarity
    {
        Random,
        Set,
        Unique
    }
}
