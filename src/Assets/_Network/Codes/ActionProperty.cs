/*
 * Byte keys for action data fields, valued from 0 (ID) to 12 (ItemSlotId) in the order they are
 * declared, so reordering them changes the keys.
 */
namespace Assets._Network.Codes
{
    enum ActionProperty : byte
    {
        ID,
        Time,
        ActionType,
        SkillId,
        SkillName,
        SkillLevel,
        AttackTarget,
        Position,
        StartPosition,
        EndPosition,
        CurvePoints,
        ItemId,
        ItemSlotId,
    }
}
