using System;
using System.Collections.Generic;
using Assets._Client;
using Assets._Controllable.BasicEntity;
using UnityEngine;
using Assets._Controller;
using Assets._Controllable._EntityPreferences;
using Assets._Controllable._StatPreferences;
using Assets._Others.Interfaces;

/// <summary>
/// Receives the previous and the new LastCaptureTeam. It is raised on every set, even when the team
/// does not change.
/// </summary>
public delegate void OnLastCaptureTeamChange(Team oldValue, Team newValue);

/// <summary>
/// Implementation of IConquestPointControllable.
/// </summary>
public class ConquestPoint : Attacker, IConquestPointControllable, ISkinLoadable
{
    public ConquestPointType conquestType;

    /// <summary>
    /// Maximum time of capturing.
    /// </summary>
    public float maxCaptureTime;
    /// <summary>
    /// Time while capture is deactivated after capturing.
    /// </summary>
    public float captureLockTime;

    /// <summary>
    /// Skill name, which will be boosted by ConquestPoint.
    /// </summary>
    public string skillBoostName;

    /// <summary>
    /// Skill name, which will be activated upon completion of capture.
    /// </summary>
    public string skillOnCaptrueName;

    /// <summary>
    /// Is necessary to set the neuntral team of Conquest point, after capture is unlocked
    /// </summary>
    public bool captureNeuralTeamOnUnlock;
    /// <summary>
    /// Duration of a game while capture of this object doesn't give player a win.
    /// </summary>
    public float startCaptureTime = 300;

    public event OnLastCaptureTeamChange onLastCaptureTeamChange;
    public event Action<float> onCaptureProgressChange;

    private Team lastCaptureTeam;
    private Team captureTeam;
    float captureProgress;

    private List<EntityBoost> boosts;
    private Skill skillBoost;
    private Skill skillOnCapture;

    /// <summary>
    /// Last time the boosts where checked
    /// </summary>
    float lastBoostUpdate = 0;

    /// <summary>
    /// Shared by all conquest points. It stays null until the first point's Awake runs. Each point
    /// adds itself in Awake and removes itself in OnDestroy, and DisableAll/EnableAll walk this
    /// list.
    /// </summary>
    public static List<ConquestPoint> instances;

    public override void Awake()
    {
        base.Awake();
        EntityType = EType.ConquestPoint;
        if (instances == null)
            instances = new List<ConquestPoint>();

        instances.Add(this);
    }


    protected ConquestVisual conquestVisual;

    protected override void InitVisuals(EntityInitValues initVals)
    {
        entityVisual = this.AddComponentIfMissing<ConquestVisual>()
                                    .Initialize(this, initVals);
        conquestVisual = entityVisual as ConquestVisual;
        attackerVisual = entityVisual as AttackerVisual;
    }

    public override void PostInitialize()
    {
        base.PostInitialize();
        // These go through the properties, so onLastCaptureTeamChange fires here with None as both
        // values.
        LastCaptureTeam = Team.None;
        CurrentTeamColor = Team.None;
        CaptureProgress = 0;
        // Back-dates the last capture so that IsLocked holds until the game clock reaches
        // startCaptureTime. For example, 300 - 60 gives 240, and the point stays locked while the
        // time is below 240 + 60 = 300.
        LastCaptureTime = startCaptureTime - captureLockTime;

        if (!String.IsNullOrEmpty(skillBoostName))
        {
            skillBoost = SkillManager.CreateSkill(skillBoostName, this);
            // boosts is only set when a boost skill exists. UpdateEntity reads it only under the
            // same condition.
            boosts = skillBoost.AllyBoosts;
        }

        if (!String.IsNullOrEmpty(skillOnCaptrueName))
        {
            skillOnCapture = SkillManager.CreateSkill(skillOnCaptrueName, this);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        instances.Remove(this);
    }





    public override void UpdateEntity(bool updateState)
    {
        base.UpdateEntity(updateState);
        // Boosts are pushed at most once per boost skill cooldown, and only after some team has
        // captured. For example, with cooldown 2 and the last push at 10, the next push happens on
        // the first update after 12.
        if (skillBoost && (lastBoostUpdate + skillBoost.CoolDown < Time.time) && LastCaptureTeam != Team.None)
        {
            var entities = EntityManager.instance.GetEntitiesOfTeam(LastCaptureTeam);
            foreach (Entity e in entities)
            {
                // Buildings of the holding team never receive the capture boosts.
                if (e.IsBuilding)
                    continue;

                e.Controller.HandleEntityBoosts(boosts);
            }
            lastBoostUpdate = Time.time;
        }
    }




    public float CaptureProgress
    {
        get
        {
            return captureProgress;
        }
        set
        {
            // Unity's overloaded == reports a destroyed object as null, so setter calls made after
            // destruction are ignored.
            if (this == null) // called while destroyed, e.g. after the game end
                return;

            // onCaptureProgressChange is only raised on a real change of value.
            if (captureProgress == value)
                return;
            captureProgress = value;
            if (onCaptureProgressChange != null)
                onCaptureProgressChange(value);
        }
    }

    public Team CurrentTeamColor
    {
        get
        {
            return captureTeam;
        }
        set
        {
            captureTeam = value;
        }
    }

    public Team CapturingTeam
    {
        get;
        set;
    }

    /// <summary>
    /// The team that has captured this conquest point last.
    /// The Conquest point keeps the color of this team whenever player leaves it.
    /// </summary>
    public Team LastCaptureTeam
    {
        get
        {
            return lastCaptureTeam;
        }
        set
        {
            var buffer = lastCaptureTeam;
            lastCaptureTeam = value;
            if (onLastCaptureTeamChange != null)
                onLastCaptureTeamChange(buffer, lastCaptureTeam);
        }
    }


    /// <summary>
    /// Gets the id of the given skill
    /// </summary>
    /// <returns>id of skill or -1 if not found</returns>
    public override int FindSkillId(Skill skill)
    {
        // FindSkillId and GetSkill must map the same ids both ways. With a null argument, this
        // returns the id of the first skill that was not created.
        if (skill == skillBoost)
            return (int)PlayerSkillId.SkillBoost;
        if (skill == skillOnCapture)
            return (int)PlayerSkillId.SkillTrigger;
        return -1;
    }

    /// <summary>
    /// Gets the skill with the given id
    /// </summary>
    /// <param name="id">Id of skill</param>
    /// <returns>Skill or null if id wasn't found</returns>
    public override Skill GetSkill(int id)
    {
        switch (id)
        {
            case (int)PlayerSkillId.SkillBoost:
                return skillBoost;
            case (int)PlayerSkillId.SkillTrigger:
                return skillOnCapture;
            default:
                Debug.LogWarning("Not found skill " + id);
                return null;
        }
    }

    public float LastCaptureTime
    {
        get;
        set;
    }

    public float CaptureWaitTime
    {
        get
        {
            return maxCaptureTime;
        }
    }

    public float LockTime
    {
        get { return captureLockTime; }
    }

    /// <summary>
    /// Indicates whether this conquest point is currently locked
    /// </summary>
    public bool IsLocked
    {
        // Measured on the game clock. The point is locked for LockTime seconds from
        // LastCaptureTime.
        get { return Assets.game.GameManager.instance.GameCurrentTime < LastCaptureTime + LockTime; }
    }

    public bool IsUnlocked
    {
        get { return !IsLocked; }
    }

    public ConquestVisual ConquestVisual
    {
        get { return conquestVisual; }
    }

    public bool CaptureNeuralTeamOnUnlock
    {
        get { return captureNeuralTeamOnUnlock; }
    }

    public Skill SkillOnCapture { get { return skillOnCapture; } }

    public static void DisableAll()
    {
        foreach (ConquestPoint c in instances)
        {
            c.controller.enabled = false;
        }
    }

    public static void EnableAll()
    {
        foreach (ConquestPoint c in instances)
        {
            c.controller.enabled = true;
        }
    }

    public string SkinName
    {
        get { return "SkinConquest"; }
    }
}
