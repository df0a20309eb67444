/// <summary>
/// The bot behaviour trees of one game mode: the default one and the per-hero ones.
/// </summary>
[System.Serializable]
public class CustomReactsInMode
{
    public GameMode gameMode;
    public Reactable defaultReact;
    public CustomReact[] customReacts = new CustomReact[0];
}
