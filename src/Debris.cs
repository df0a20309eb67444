/*
 * A spawn that, when it dies near its owner, hands the owner a life boost tied to the owner's
 * skill in slot 3. The boost is built once in PostInitialize, so by then SpawnOwner must already
 * be set and implement both IHeroControllable and IAttackerControllable.
 */
using UnityEngine;
using Assets._Client;
using Assets._Controllable._EntityPreferences;
using Assets._Controllable.BasicEntity;
using Assets._Controller;

public class Debris: SimpleSpawn
{
    private EntityBoost golemStack;

    public Debris()
        : base()
    {
    }

    public override void Initialize(IEntityController controller, EntityInitValues initValues, Team team, int entityId)
    {
        base.Initialize(controller, initValues, team, entityId);
    }

    public override void PostInitialize()
    {
        base.PostInitialize();
        // SpawnOwner is cast to IHeroControllable and IAttackerControllable; an owner lacking
        // either interface makes these casts throw.
        Skill skl = ((IHeroControllable)SpawnOwner).GetSkill(3);
        golemStack = new EntityBoost(5f , true, BoostType.Life, 10000f, (IAttackerControllable)SpawnOwner, skl, "Debris", skl.NameHashCode + 11, 1000);
    }

    protected override void OnStateChange(EntityState before, EntityState after)
    {
        base.OnStateChange(before, after);
        if(after == EntityState.Dead)
        {
            // The check is done on squares: with AttackRange 6, the owner must be within 36
            // squared units, that is, closer than 6.
            var range = ((IHeroControllable)SpawnOwner).AttackRange;
            range *= range;
            if((SpawnOwner.Position - Position).sqrMagnitude < range)
            {
                SpawnOwner.Controller.HandleEntityBoost(golemStack);
            }                                                            
        }
    }

    public override bool DistributeBody(float startAt)
    {
        // Each call sinks the body by 0.01 before the base handles it.
        Position += new Vector3(0, -0.01f, 0);
        return base.DistributeBody(startAt);
    }
}
