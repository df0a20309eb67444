/// <summary>
/// Layout of a map. Sent in room properties as an int. Map3x is the three-a-side map's other name.
/// </summary>
public enum MapType
{
    Map3x3,
    Map5x5,
    Map3xEnv,
    Map3x = Map3x3
}
