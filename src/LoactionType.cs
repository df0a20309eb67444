/// <summary>
/// The locales the game can run its number and date formatting in.
/// </summary>
public enum LoactionType
{
    eng_GB
}
