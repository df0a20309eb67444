namespace Assets._Common
{
    /// <summary>
    /// The stats of an entity. Hero.StatsGetter is indexed by these values, so the order is its
    /// order.
    /// </summary>
    public enum StatisticType
    {
        Damage,
        Health,
        AttackSpeed,
        MovementSpeed,
        Armor,
        MagicResist,
        Mana,
        HealthRegen,
        ManaRegen,
        Vampirism,
        AttackRange,
        AbilityPower,
        Expertise,
        CooldownReduction,
        ChanceToBeSeen,
        Distortion,
        VisibilityRange
    }
}
