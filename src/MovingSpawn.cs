/*
 * A spawn that can move and fight with one skill, mirroring AttackingSpawn on a Mover base.
 * Initialize copies the skill name, lifetime and self-destruct flag from SpawnInitValues.
 * PostInitialize, the Skill getter or UseSkill then build the skill through SkillManager at the
 * spawn's level. The skill sits in slot 0 and follows Lvl on every Exp change, and removal after
 * deactivation waits at least ten seconds.
 */
using Assets._Controllable.BasicEntity;
using Assets._Controller;
using Assets._Client;
using Assets._Manager;
using UnityEngine;
using Pathfinding;
using QTree;

public class MovingSpawn : Mover, IAttackingSpawnControllable, IMovingSpawnControllable
{
    protected Skill skill;
    protected bool isSelfDestruct;
    protected string skillName;

    public MovingSpawn()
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

        // The init values must be SpawnInitValues; unlike AttackingSpawn, no UpdateQTree call
        // follows here.
        var iv = (SpawnInitValues)initValues;
        skillName = iv.skill;
        LifeTime = iv.lifeTime;
        isSelfDestruct = iv.selfDestruct;
    }

    public override void PostInitialize()
    {
       base.PostInitialize();

        // Skill names shorter than two characters are not built here.
        if (skillName.Length > 1)
        {
            skill = SkillManager.CreateSkill(skillName, this);
            skill.Level = Lvl;
        }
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
        get;
        set;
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
            // e.g. InitTime 50 and LifeTime 10 at Time.time 55 leave 5 seconds.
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
        get { return SpawnType.Moving; }
    }

    public Skill Skill
    {
        get
        {
            // Builds the skill on first read whenever none exists, with no check on skillName.
            if (skill == null)
            {
                skill = SkillManager.CreateSkill(skillName, this);
                skill.Level = Lvl;
            }
            return skill;
        }
    }

    public void UseSkill()
    {
        // Unlike AttackingSpawn.UseSkill, this leaves State unchanged.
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
    public override int Exp
    {
        get
        {
            return base.Exp;
        }
        set
        {
            base.Exp = value;
            // Keeps skill.Level equal to Lvl after experience changes the level.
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
            if (!value)
            {
                // Removal waits LifeTime seconds, and at least 10.
                EntityManager.instance.LateDestroy(Mathf.Max(LifeTime, 10f), this);
            }
        }
    }

    /// <summary>
    /// Empty, so this spawn does not call allies for help.
    /// </summary>
    protected override void CallForHelp()
    {
    }

    public override string SkillDataPackageName
    {
        // Null without an owner; otherwise the owner's package, so the spawn uses its summoner's
        // skill data.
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
