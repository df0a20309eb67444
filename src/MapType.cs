/// <summary>
/// Layout of a map. Sent in room properties as an int.
/// </summary>
public enum MapType
{
    Map3x3,
    Map5x5,
    Map3x,
    Map3xEnv
}
