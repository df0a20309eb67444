namespace Assets._Controllable._StatPreferences
{
    /// <summary>
    /// Slots of the skills that buildings and activators carry, by what triggers them.
    /// </summary>
    public enum PlayerSkillId
    {
        SkillAura,
        SkillBoost,
        SkillTrigger,
        SkillOnHit,
        SkillOnSee,
        SkillOnSelectAndSee,
        SkillOnLineColide
    }
}
