/*
 * A stationary spawned entity that fights with a single skill named in its init values and lives
 * for a set time. Initialize copies the skill name, lifetime and self-destruct flag from
 * SpawnInitValues. PostInitialize, the Skill getter or UseSkill then build the skill through
 * SkillManager at the spawn's level. The one skill sits in slot 0 for FindSkillId and GetSkill,
 * its level follows Lvl whenever Exp changes, and Pop releases it. Owner-dependent data such as
 * the skill data package comes from SpawnOwner and is null while no owner is set.
 */
using Assets._Controllable.BasicEntity;
using Assets._Controller;
using Assets._Client;
using Assets._Manager;
using UnityEngine;
using QTree;

public class AttackingSpawn : Attacker, IAttackingSpawnControllable
{
    /// <summary>
    /// The spawn's single skill. It is null until created, and Pop resets it to null so that a
    /// later read of Skill or a call to UseSkill builds a new one.
    /// </summary>
    protected Skill skill;
    protected bool isSelfDestruct;
    protected string skillName;

    public AttackingSpawn()
        : base()
    { 
    }

    public override void Awake()
    {
        base.Awake();
        EntityType = EType.Spawn;
    }

    public override void Initialize(IEntityController controller, EntityInitValues initValues, Team team, int entityId)
    {
        base.Initialize(controller, initValues, team, entityId);

        // initValues must be SpawnInitValues here; any other type makes the cast throw.
        var iv = (SpawnInitValues)initValues;
        skillName = iv.skill;
        LifeTime = iv.lifeTime;
        isSelfDestruct = iv.selfDestruct;
        UpdateQTree(true);

        // For spawns on the local player's team, the click target is shrunk to zero scale unless a
        // push collider exists whose name matches the clickable object's.
        if (team == NetworkManager.instance.PlayerTeam)
        {
            if ((pushCollider == null) || (pushCollider.name != clickableObject.name))
            {
                if (clickableObject)
                {
                    clickableObject.transform.localScale = new Vector3(0, 0, 0);
                }
            }
        }
    }

    public override void PostInitialize()
    {
        base.PostInitialize();
        
        // Names of length 0 or 1 leave the skill unbuilt here; the Skill getter builds it later,
        // but only for a non-empty name.
        if (skillName.Length > 1)
        {
            skill = SkillManager.CreateSkill(skillName, this);
            skill.Level = Lvl;
        }
    }

    protected override void PostInitOnce()
    {
        base.PostInitOnce();
    }

    /// <summary>
    /// Spawns a selection ring on the spawn, using the enemy or ally prefab by the local hero's
    /// team. The ring is sized to the spawn's reach and removed with its children after LifeTime
    /// seconds.
    /// </summary>
    protected void DisplayAreaRing()
    {
        Transform ring;
        if (EntityTeam != PlayerManager.instance.LocalHeroTeam)
            ring = (Transform)Instantiate(SelectionManager.instance.selectionEnemyPrefab);
        else
            ring = (Transform)Instantiate(SelectionManager.instance.selectionAllyPrefab);

        // AttackRange wins when it is above 0.5, otherwise the skill's ExplosionRange is used;
        // e.g. AttackRange 3 scales the ring by 3 here and by 6 after the next line.
        ring.localScale *= (AttackRange > 0.5f ? AttackRange : skill.ExplosionRange);
        ring.localScale *= 2;//multiply for disk size
        // Raised 0.1 above the spawn's own position.
        ring.position = new Vector3(Trans.position.x, Trans.position.y + 0.1f, Trans.position.z);
        ring.gameObject.AddComponent<Destroyer>().DestroyWithChildren(LifeTime);
        ring.parent = Trans;
    }

    public Vector3 LookAtPosition
    {
        get;
        set;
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


    public float LifeTime
    {
        get;
        set;
    }

    public float LifeTimeLeft
    {
        get
        {
            // Seconds until InitTime + LifeTime; e.g. InitTime 100 and LifeTime 20 at Time.time
            // 112 give 8, and the value turns negative once the lifetime has passed.
            float nextSpawnTime = InitTime + LifeTime;
            return nextSpawnTime - Time.time;
        }
    }

    public bool IsSelfDestruct 
    {
        get { return isSelfDestruct; }
    }


    public SpawnType TypeOfSpawn
    {
        get { return SpawnType.Attacking; }
    }

    public Skill Skill
    {
        get
        {
            if (skill == null && !string.IsNullOrEmpty(skillName))
            {
                skill = SkillManager.CreateSkill(skillName, this);
                skill.Level = Lvl; 
            }
            return skill;
        }
    }

    public void UseSkill()
    {
        // Switches to the Attack state before firing; unlike the Skill getter, this builds the
        // skill without checking skillName.
        State = EntityState.Attack;
        if (skill == null)
        {
            skill = SkillManager.CreateSkill(skillName, this);
            skill.Level = Lvl;
        }
        skill.Activate();
    }

    public override int FindSkillId(Skill skill)
    {
        if (skill == this.skill)
        {
            return 0;
        }
        return -1;
    }

    public override Skill GetSkill(int id)
    {
        if (id == 0)
        {
            return skill;
        }
        Debug.LogWarning("Not found skill " + id);
        return null;
    }

    public override int Exp {
        get {
            return base.Exp;
        }
        set {
            base.Exp = value;
            // Keeps skill.Level equal to Lvl after each experience change, so a level gained from
            // experience reaches the skill with no separate call.
            if (skill != null && skill.Level != Lvl)
            {
                skill.Level = Lvl;
            }
        }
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
            // Deactivation schedules removal after LifeTime seconds, but never sooner than 10:
            // LifeTime 4 waits 10, and LifeTime 25 waits 25.
            if (!value)
            {
                EntityManager.instance.LateDestroy(Mathf.Max(LifeTime, 10f), this);
            }
        }
    }

    public override string SkillDataPackageName
    {
        get { return SpawnOwner != null ? SpawnOwner.LocalEntity.SkillDataPackageName : null; }
    }

    public virtual SpawnSpecialisation SpecialistationOfSpawn
    {
        get
        {
            return SpawnSpecialisation.None;
        }
    }

    public override void Pop()
    {
        // Releases the skill through SkillManager after the base pop; clearing the field lets the
        // next Skill read or UseSkill call build a fresh one.
        base.Pop();
        SkillManager.instance.DestroySkill(skill);
        skill = null;
    }
}
