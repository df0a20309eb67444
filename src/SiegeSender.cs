/*
 * Wraps a siege entity in the attacker sender and exposes its skill. Using the skill at a position
 * is sent as an action before the siege runs it.
 */
using Assets._Controllable.BasicEntity;
using Assets._Network.Codes;
using Assets._Network.Sender.BasicEntity;
using ExitGames.Client.Photon;
using UnityEngine;
using EventCode = Assets._Network.Codes.EventCode;

/// <summary>
/// Sender - siege entity
/// </summary>
internal class SiegeSender : Assets._Network.Sender.BasicEntity.AttackerSender, Assets._Controllable.BasicEntity.IAttackerControllable, Assets._Controllable.BasicEntity.IEntityControllable, ISiegeControllable
{
    /// <summary>
    /// siege being sended
    /// </summary>
    private readonly Siege siege;

    /// <summary>
    /// Intiialize siege sender
    /// </summary>
    /// <param name="entity">siege to initialize with</param>
    public SiegeSender(Siege entity)
        : base(entity)
    {
        siege = entity;
    }

    #region Implementation of ISiege

    public Skill SiegeSkill
    {
        get
        {
            return siege.SiegeSkill;
        }
    }

    public void UseSkill(Vector3 pos)
    {
        // The action table holds only the CastSkill type and the target position; the siege runs
        // the skill only after the action is sent.
        Hashtable toSendHashtable = new Hashtable();
        toSendHashtable[ActionProperty.ActionType] = EntityAction.CastSkill;
        toSendHashtable[ActionProperty.Position] = pos;
        SendAction(toSendHashtable);

        siege.UseSkill(pos);
    }


    #endregion
}
