/*
 * A spawned unit driven by string commands through its Commands property: "TakeThatDown" records a
 * target and a capture window, and "Barrage" fires its skill near the spawn owner. It keeps a
 * siege attack boost, rebuilt whenever its experience changes, and applies that boost to itself
 * each time an auto-attack is released at a building.
 */
using Assets._Controllable._EntityPreferences;
using Assets._Controllable.BasicEntity;
using UnityEngine;

public class YarpensDwarf : MovingSpawn
{
    private string[] commands = null;
    public override string[] Commands
    {
        get
        {
            return commands;
        }
        set
        {
            commands = value;

            // Any failure, such as a missing argument or a number that does not parse, is
            // swallowed and the command does nothing; e.g. {"TakeThatDown", "42", "3.5"} targets
            // entity 42 for 3.5 seconds.
            try
            {
                if (commands[0] == "TakeThatDown")
                    TakeThatDown(System.Convert.ToInt32(commands[1]), float.Parse(commands[2]));

                if (commands[0] == "Barrage")
                    Barrage();
            }
            catch
            {
            }
        }
    }

    public float TakeDownUntilTime { get; private set; }
    public float KeepDownUntilTime { get; set; }
    public float LastCaptureTime { get; private set; }

    public IEntityControllable TakeDownTarget { get; private set; }

    EntityBoost siegeBoost;

    public override void Initialize(Assets._Controller.IEntityController controller, EntityInitValues initValues, Assets._Client.Team team, int entityId)
    {
        base.Initialize(controller, initValues, team, entityId);
    }

    public override void PostInitialize()
    {
        base.PostInitialize();

        UpdateSiegeBoost();

        OnAutoAttackRelease += (attacker, target) =>
        {
            if (target != null && target.IsBuilding)
                Controller.HandleEntityBoost(siegeBoost);
        };
    }

    public override int Exp
    {
        get
        {
            return base.Exp;
        }
        set
        {
            base.Exp = value;

            UpdateSiegeBoost();
        }
    }

    private void UpdateSiegeBoost()
    {
        // Attack boost of 1.5 times current Damage for 1 second, e.g. 30 at Damage 20, owned by
        // the spawn owner; rebuilding it keeps it in step with Damage.
        siegeBoost = new EntityBoost(1.5f * Damage, true, BoostType.Attack, 1.0f, (IAttackerControllable)SpawnOwner);
    }

    public void TakeThatDown(int targetId, float captureTime)
    {
        TakeDownTarget = EntityManager.instance.GetEntity(targetId);

        LastCaptureTime = captureTime;
        TakeDownUntilTime = Time.time + captureTime;
    }

    public void TakeDown(IEntityControllable target)
    {
        EntityBoost boost = new EntityBoost(1f, false, BoostType.Stunned, 0.5f, (IAttackerControllable)SpawnOwner);
        target.Controller.HandleEntityBoost(boost);

        if (target.EntityType == Assets._Controllable.BasicEntity.EType.Hero)
        {
            // The same boost object, already handed to the target, is marked positive and also
            // applied to the dwarf.
            boost.isPositive = true;
            Controller.HandleEntityBoost(boost);
        }
    }

    public void Barrage()
    {
        State = EntityState.Attacking;

        // Aims at a random point 1 to 4 units ahead of the spawn owner along its forward
        // direction, turning at once to face it.
        Vector3 targetPosition = SpawnOwner.Position + SpawnOwner.Trans.forward * UnityEngine.Random.Range(1f, 4f);

        RotateTowardsNow(targetPosition - Position);

        skill.Activate(targetPosition);
    }
}
