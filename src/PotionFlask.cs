/// <summary>
/// Size of a potion's flask; a Mini flask gives half the effect.
/// </summary>
public enum PotionFlask
{
    Mini,
    Normal
}
