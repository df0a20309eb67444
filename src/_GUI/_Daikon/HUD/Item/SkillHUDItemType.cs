namespace _GUI._Daikon.HUD.Item
{
    /// <summary>
    /// What a skill bar button does when clicked (see HUDSkills.OnSkillButtonClick).
    /// </summary>
    public enum SkillHUDItemType
    {
        Skill,
        Teleport,
        Ping
    }
}
