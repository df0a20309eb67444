namespace Galmetec.ServerEngine.Client.Model
{
    /// <summary>
    /// Kind of an equipment item; None marks an empty or dragged-away place.
    /// </summary>
    public enum EquipmentItemType
    {
        None,
        Weapon,
        Armor,
        Boots,
        Gloves,
        Belt,
        Potion,
        Bomb
    }
}
