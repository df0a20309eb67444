namespace Galmetec.ServerEngine.Client.Model
{
    /// <summary>
    /// The two proficiency trees of a hero; proficiencies are stored by these names.
    /// </summary>
    public enum ProficiencyType
    {
        Item,
        Skill
    }
}
