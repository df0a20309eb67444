namespace Galmetec.ServerEngine.Client.Model
{
    /// <summary>
    /// Points a hero spent in one proficiency tree; Type holds a ProficiencyType name.
    /// </summary>
    public class Proficiency
    {
        public string Type { get; set; }

        public int Points { get; set; }
    }
}
