/*
 * Wraps a conquest point in the attacker sender and replicates its capture state. The five capture
 * fields are written into every full property send after the base entries. Each of their setters
 * updates the point first and then reports the new value under the matching EntityProperty key.
 * Wait time, lock time, the unlock flag and the capture skill are read-only pass-throughs and are
 * not replicated here.
 */
using Assets._Client;
using Assets._Controllable;
using Assets._Controllable.BasicEntity;
using Assets._Network.Codes;
using Assets._Network.Sender.BasicEntity;
using Assets._Photon;
using ExitGames.Client.Photon;
using UnityEngine;

/// <summary>
/// Sender - conquest point entity
/// </summary>
internal class ConquestPointSender : Assets._Network.Sender.BasicEntity.AttackerSender, Assets._Controllable.BasicEntity.IAttackerControllable, Assets._Controllable.BasicEntity.IEntityControllable, IConquestPointControllable
{
    /// <summary>
    /// conquest point being sended
    /// </summary>
    private readonly ConquestPoint conquestPoint;

    /// <summary>
    /// Intiialize conquestPoint sender
    /// </summary>
    /// <param name="entity">conquestPoint to initialize with</param>
    public ConquestPointSender(ConquestPoint entity)
        : base(entity)
    {
        conquestPoint = entity;
    }

    /// <summary>
    /// Snapshot order: base attacker properties first, then progress, current colour, capturing
    /// team, last capture team and last capture time, matching the five setters below.
    /// </summary>
    public override void GetAllProperties(Hashtable toSendHashtable)
    {
        base.GetAllProperties(toSendHashtable);
        toSendHashtable[EntityProperty.CaptureProgress] = conquestPoint.CaptureProgress;
        toSendHashtable[EntityProperty.CurrentTeamColor] = conquestPoint.CurrentTeamColor;
        toSendHashtable[EntityProperty.CapturingTeam] = conquestPoint.CapturingTeam;
        toSendHashtable[EntityProperty.LastCaptureTeam] = conquestPoint.LastCaptureTeam;
        toSendHashtable[EntityProperty.LastCaptureTime] = conquestPoint.LastCaptureTime;
    }

    public float CaptureProgress
    {
        get
        {
            return conquestPoint.CaptureProgress;
        }
        // The point is updated before the change is reported. The four setters below follow the
        // same order and use the same two-argument OnPropertyChanged form.
        set
        {
            conquestPoint.CaptureProgress = value;
            OnPropertyChanged(EntityProperty.CaptureProgress, value);
        }
    }
    public Team CurrentTeamColor
    {
        get
        {
            return conquestPoint.CurrentTeamColor;
        }
        set
        {
            conquestPoint.CurrentTeamColor = value;
            OnPropertyChanged(EntityProperty.CurrentTeamColor, value);
        }
    }
    public Team CapturingTeam
    {
        get
        {
            return conquestPoint.CapturingTeam;
        }
        set
        {
            conquestPoint.CapturingTeam = value;
            OnPropertyChanged(EntityProperty.CapturingTeam, value);
        }
    }
    public Team LastCaptureTeam
    {
        get
        {
            return conquestPoint.LastCaptureTeam;
        }
        set
        {
            conquestPoint.LastCaptureTeam = value;
            OnPropertyChanged(EntityProperty.LastCaptureTeam, value);
        }
    }
    public float LastCaptureTime
    {
        get
        {
            return conquestPoint.LastCaptureTime;
        }
        set
        {
            conquestPoint.LastCaptureTime = value;
            OnPropertyChanged(EntityProperty.LastCaptureTime, value);
        }
    }
    /// <summary>
    /// This member and the three below have no setter and are not written by GetAllProperties.
    /// </summary>
    public float CaptureWaitTime
    {
        get
        {
            return conquestPoint.CaptureWaitTime;
        }
    }
    public float LockTime
    {
        get
        {
            return conquestPoint.LockTime;
        }
    }
    public bool CaptureNeuralTeamOnUnlock
    {
        get
        {
            return conquestPoint.CaptureNeuralTeamOnUnlock;
        }
    }
    public Skill SkillOnCapture
    {
        get
        {
            return conquestPoint.SkillOnCapture;
        }
    }
}
