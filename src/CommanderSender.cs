/*
 * Wraps a commander in the mover sender and adds its start position and team data. Only TeamData
 * changes are reported.
 */
using Assets._Controllable;
using Assets._Controllable.BasicEntity;
using UnityEngine;
using EventCode = Assets._Network.Codes.EventCode;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using Assets._Network.Sender.BasicEntity;
using Assets._Photon;
using Assets._Network;

/// <summary>
/// Sender - movable entity
/// </summary>
internal class CommanderSender : Assets._Network.Sender.BasicEntity.MoverSender, Assets._Controllable.BasicEntity.IAttackerControllable, Assets._Controllable.BasicEntity.IEntityControllable, Assets._Controllable.BasicEntity.IMoverControllable, ICommanderControllable
{
    /// <summary>
    /// commander being sended
    /// </summary>
    private readonly Commander Commander;

    /// <summary>
    /// Initialize commander sender
    /// </summary>
    /// <param name="entity">commander to initialize with</param>
    public CommanderSender(Commander entity)
        : base(entity)
    {
        Commander = entity;
    }

    /// <summary>
    /// Only defers to the base, so a full property send carries nothing commander-specific.
    /// </summary>
    public override void GetAllProperties(ExitGames.Client.Photon.Hashtable toSendHashtable)
    {
        base.GetAllProperties(toSendHashtable);
        
    }

    public Vector3 StartPosition
    {
        get
        {
            return Commander.StartPosition;
        }
    }

    public CommanderTeamData TeamData
    {
        get
        {
            return Commander.TeamData;
        }
        set
        {
            // The change is reported with the flag set to true before the commander is updated.
            OnPropertyChanged(Assets._Network.Codes.EntityProperty.TeamData, value, true);
            Commander.TeamData = value;
        }
    }

}
