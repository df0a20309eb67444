/// <summary>
/// A behaviour tree that bots of one hero use instead of the mode's default.
/// </summary>
[System.Serializable]
public class CustomReact
{
    public string characterName;
    public Reactable react;
}
