/*
 * Byte codes for commands. None is 0, so an unset value means no command, and the other commands
 * run from 1 to 13 in the order they are declared.
 */
namespace Assets._Network.Codes
{
    enum CommandAction : byte
    {
        None,
        MoveToPositionOnMap,
        AttackOrFollow,
        UseSkill,
        IncreaseSkillLvl,
        AttackNextTarget,
        Teleport,
        BuyItem,
        UseItem,
        SellItem,
        MoveJoystick,
        SellAndBuyItem,
        RemoveSkillInQueue,
        AttackNextTargetInDirection
    }
}
