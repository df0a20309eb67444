/*
 * Equipment weight classes from Light at 0 to Hard at 4, with None last at 5.
 */
namespace Assets._OutGame
{
    public enum EquipmentItemWeight : int
    {
        Light,
        LightNMedium,
        Medium,
        MediumNHard,
        Hard,
        None,        
    }
}
