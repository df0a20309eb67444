/*
 * A basic spawned entity with no attack or skill of its own, living for a lifetime given in
 * SpawnInitValues. Initialize copies the lifetime and self-destruct flag and registers the entity
 * in the quad tree. Derived spawns override Commands and SpecialistationOfSpawn for their own
 * behavior, and owner-dependent data comes from SpawnOwner.
 */
using Assets._Controllable.BasicEntity;
using Assets._Controller;
using Assets._Client;
using Assets._Manager;
using UnityEngine;

public class SimpleSpawn : Entity, ISpawnControllable
{
    public SimpleSpawn()
        : base()
    { 
    }

    protected bool isSelfDestruct;

    public override void Awake()
    {
        base.Awake();
        EntityType = EType.Spawn;
    }

    public override void Initialize(IEntityController controller, EntityInitValues initValues, Team team, int entityId)
    {
        base.Initialize(controller, initValues, team, entityId);

        // Any other init value type makes this cast throw.
        var iv = (SpawnInitValues)initValues;
        LifeTime = iv.lifeTime;
        isSelfDestruct = iv.selfDestruct;

        UpdateQTree(true);
    }

    public virtual string[] Commands
    {
        get
        {
            return null;
        }
        set
        {
        }
    }

   public Vector3 LookAtPosition
   {
        get ;
        set ;
   }


   public float LifeTime
   {
       get;
       set;
   }

   public float LifeTimeLeft
   {
       get
       {
           // e.g. InitTime 10 and LifeTime 5 at Time.time 12 leave 3; the value turns negative
           // once the lifetime has expired.
           float nextSpawnTime = InitTime + LifeTime;
           return nextSpawnTime - Time.time;
       }
   }

   public SpawnType TypeOfSpawn
   {
       get { return SpawnType.Simple; }
   }

    public bool IsSelfDestruct 
    {
        get { return isSelfDestruct; }
    }

   public IEntityControllable SpawnOwner
    {
       get;
       set;
   }

    public override bool Active
    {
        get
        {
            return base.Active;
        }
        set
        {
            base.Active = value;
            if (!value)
            {
                // Simple spawns wait at least 30 seconds after deactivation, longer than the 10
                // used by attacking and moving spawns.
                EntityManager.instance.LateDestroy(Mathf.Max(LifeTime, 30f), this);
            }
        }
    }

   public override string SkillDataPackageName
   {
       // Null until an owner is set.
       get { return SpawnOwner != null ? SpawnOwner.LocalEntity.SkillDataPackageName : null; }
   }

   public virtual SpawnSpecialisation SpecialistationOfSpawn
   {
       get 
       {
           return SpawnSpecialisation.None;
       }
   }
}
