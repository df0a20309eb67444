/*
 * A lane minion that only engages enemies near its current waypoint and grants extra kill
 * experience for each conquest point its team does not hold. Awake caches the squared chase
 * radius, and Initialize applies the team skin and resizes the click target. The lane and the
 * waypoint are set from outside through the properties.
 */
using UnityEngine;
using Assets._Controllable._EntityPreferences;
using Assets._Controllable.BasicEntity;
using Assets._Controllable.Minion;
using Assets._Controller;
using Assets._Controller.Basic;
using Assets._Controller.Minion;
using Assets._Controller.Support;
using Assets._Controller.Support.Spawn;
using Assets._Controller.Support.Tower;
using Assets._Maps;
using Assets._Utilities;
using Assets._Visuals;
using Assets._Manager;
using Assets._Client;
using Assets._Quest;
using Pathfinding;
using QTree;

/* Minion controllable class */
public class Minion : Mover, IMinionControllable
{
    public float maxDistanceFromWaypoint = 12.0f;
    /// <summary>
    /// Filled only in Awake, so changes to maxDistanceFromWaypoint after Awake have no effect; the
    /// default 12 gives 144.
    /// </summary>
    private float maxDistanceFromWaypointSquared;

    public Minion()
        : base()
    {
    }

    public override void Awake()
    {
        base.Awake();
        EntityType = EType.Minion;

        maxDistanceFromWaypointSquared = maxDistanceFromWaypoint * maxDistanceFromWaypoint;
    }

    public override void Initialize(IEntityController controller, EntityInitValues initValues, Team team, int entityId = 0)
    {
        base.Initialize(controller, initValues, team, entityId);

        //init minion skin ...
        SkinManager.SetSkin(this, "Skin" + SkillDataPackageName, team.ToString());
        
        // Applies only to the local player's team, and not when spectating.
        if (team == NetworkManager.instance.PlayerTeam && !NetworkManager.instance.Spectator && clickableObject)
        {
            clickableObject.transform.localScale = new Vector3(0.5f, 1, 0.5f);
        }
    }

    public override bool CanTargetEnemy(IEntityControllable defender)
    {
        // Distance is measured from the waypoint, not from the minion: an enemy 13 units from the
        // waypoint (169 > 144) is refused even when it stands next to the minion.
        var distancePow2 = (defender.Position - CurrentWaypoint).sqrMagnitude;
        return base.CanTargetEnemy(defender) && (distancePow2 < maxDistanceFromWaypointSquared);
    }

    /* Call another entities from the same faction for help */
    protected override void CallForHelp()
    {

    }

    /* property of minion controlabble */
    public Lane MinionLane
    {
        get;
        set;
    }
    public Vector3 CurrentWaypoint
    {
        get;
        set;
    }
    public override int GetGivenExp(RewardKillState rewardState)
    {
        // Team rewards give no experience at all, bonus included.
        if (rewardState == RewardKillState.Team)
            return 0;

        int moreExp = 0;
        if (ConquestPoint.instances != null)
        {
            LevelSettings expSettings = Level.Settings;
            foreach (ConquestPoint cp in ConquestPoint.instances)
            {
                // Every point whose last capturing team differs from the minion's adds the bonus;
                // with three points, two of them held elsewhere, and a bonus of 5, the kill gives
                // 10 more.
                if (cp.LastCaptureTeam != EntityTeam)
                    moreExp += expSettings.bonusExpForMinionFromConquest;
            }
        }

        return base.GetGivenExp(rewardState) + moreExp;
    }
}
