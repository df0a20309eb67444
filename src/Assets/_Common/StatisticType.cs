namespace Assets._Common
{
    public enum StatisticType
    {
        None,
        Health,
        HealthRegen,
        Mana,
        ManaRegen,
        Damage,
        AttackDamage,
        AttackSpeed,
        AttackRange,
        AbilityPower,
        Armor,
        MagicResist,
        MagicResistance,
        MovementSpeed,
        MovingSpeed,
        VisibilityRange,
        ChanceToBeSeen,
        CooldownReduction,
        Vampirism,
        Distortion,
        Expertise,
        SkillExpertise
    }
}
