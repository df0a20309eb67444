namespace Galmetec.ServerEngine.Client.Model
{
    /// <summary>
    /// The six reagent kinds a profile holds; the server sends them by name.
    /// </summary>
    public enum ReagentType
    {
        Air,
        Earth,
        Fire,
        Thunder,
        Water,
        Spirit
    }
}
