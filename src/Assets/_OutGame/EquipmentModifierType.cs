/*
 * Whether an equipment modifier is a Prefix (0) or a Suffix (1).
 */
namespace Assets._OutGame
{
    public enum EquipmentModifierType : int
    {
        Prefix,
        Suffix
    }
}
