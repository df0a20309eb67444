/*
 * A spawn that trails another entity, whose id arrives as the first command string. On each update
 * it turns toward that entity and runs while it is farther than about 1.41 units; otherwise it
 * copies the entity's facing and stands. In both cases it then moves a tenth of the remaining gap.
 */
using UnityEngine;
using Assets._Client;
using Assets._Controllable.BasicEntity;
using Assets._Controller;

public class BansheeSister: SimpleSpawn
{
    private string[] commands;
    private IEntityControllable target; 

    public BansheeSister()
        : base()
    {
    }

    public override void Initialize(IEntityController controller, EntityInitValues initValues, Team team, int entityId)
    {
        base.Initialize(controller, initValues, team, entityId);
    }

    public override string[] Commands
    {
        get
        {
            return commands;
        }
        set
        {
            commands = value;
            int sisterId;
            // commands[0] holds the followed entity's id; on a parse failure the error is logged
            // and target keeps its old value.
            if (!int.TryParse(commands[0], out sisterId))
            {
                Debug.LogError("Unable to parse command[0]!! " + commands[0]);
            }
            else
            {
                target =  EntityManager.instance.GetEntity(sisterId);
            }
        }
    }

    public bool IsTargetAlive
    {
        get
        {
            // True when no target is set, so a spawn without a target counts its target as alive.
            return target == null || target.State != EntityState.Dead;
        }
    }
    public override void UpdateEntity(bool updateState)
    {
        base.UpdateEntity(updateState);

        if (target == null || State == EntityState.Dead)
        {
            return;
        }

        // A squared distance of 2 is about 1.41 units; beyond it the spawn runs, and within it the
        // spawn mirrors the target's rotation.
        if ((target.Position - Position).sqrMagnitude > 2f )
        {
            Trans.LookAt(target.Position, Vector3.up);
            State = EntityState.Run;
        }
        else
        {
            Trans.rotation = target.Trans.rotation;
            State = EntityState.Stay;
        }
        
        // Lerp by 0.1 each update: a target 5 units away is closed to 4.5, so the spawn eases in
        // rather than snapping.
        Controller.Entity.Position = Vector3.Lerp(Position, target.Position, 0.1f);
    }
}
