/*
 * Wraps a minion in the mover sender and replicates its lane and current waypoint, both in full
 * property sends and through their setters.
 */
using Assets._Controllable;
using Assets._Controllable.BasicEntity;
using Assets._Controllable.Minion;
using Assets._Maps;
using Assets._Network.Codes;
using Assets._Network.Sender.BasicEntity;
using UnityEngine;
using EventCode = Assets._Network.Codes.EventCode;

internal class MinionSender : Assets._Network.Sender.BasicEntity.MoverSender, Assets._Controllable.BasicEntity.IAttackerControllable, Assets._Controllable.BasicEntity.IEntityControllable, Assets._Controllable.BasicEntity.IMoverControllable, Assets._Controllable.Minion.IMinionControllable
{
    /// <summary>
    /// Minion being sended
    /// </summary>
    private readonly Minion minion;

    /// <summary>
    /// Initialize minion sender
    /// </summary>
    /// <param name="entity">minion to initialize with</param>
    public MinionSender(Minion entity)
        : base(entity)
    {
        minion = entity;
        // Must follow the assignment above, since MinionLane reads from minion. The lane is
        // reported as soon as the sender exists, with the flag set to false.
        OnPropertyChanged(EntityProperty.Lane, MinionLane, false);

    }

    public override void GetAllProperties(ExitGames.Client.Photon.Hashtable toSendHashtable)
    {
        base.GetAllProperties(toSendHashtable);
        toSendHashtable[EntityProperty.Lane] = minion.MinionLane;
        toSendHashtable[EntityProperty.Waypoint] = minion.CurrentWaypoint;
    }


    #region Implementation of IMinion

    public Lane MinionLane
    {
        get
        {
            return minion.MinionLane;
        }
        set
        {
            // Lane changes are reported with the flag set to true before the minion is updated.
            // Waypoint changes below are applied first and reported with the flag set to false.
            OnPropertyChanged(EntityProperty.Lane, value, true);
            minion.MinionLane = value;
        }
    }
    public Vector3 CurrentWaypoint
    {
        get
        {
            return minion.CurrentWaypoint;
        }
        set
        {
            minion.CurrentWaypoint = value;
            OnPropertyChanged(EntityProperty.Waypoint, value, false);
        }
    }

    #endregion
}
