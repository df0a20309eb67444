/*
 * Proficiency tiers, where Tier0 is set to 0 and the rest follow at 1, 2 and 3.
 */
namespace Galmetec.ServerEngine.Client.Model
{
    public enum EquipmentItemProficiencyTier
    {
        Tier0 = 0,
        Tier1,
        Tier2,
        Tier3
    }
}
