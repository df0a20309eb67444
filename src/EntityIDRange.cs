/// <summary>
/// Entity ids handed out to heroes: the hero of the local solo player is FirstHeroID, the heroes
/// of a room's players follow it.
/// </summary>
public static class EntityIDRange
{
    public const int FirstHeroID = 10;

    /// <summary>
    /// Id of the hero with the given index; index 0 is FirstHeroID.
    /// </summary>
    public static int GetHeroID(int index)
    {
        return FirstHeroID + index;
    }
}
