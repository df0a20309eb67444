/// <summary>
/// How heroes are picked in a room. Sent in room properties as a byte.
/// </summary>
public enum DraftType : byte
{
    AllPick,
    AllRandom
}
