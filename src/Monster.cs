/*
 * A monster entity that attacks with randomized animations and takes its skin from baseName.
 * Initialize clears its movement target so that it holds its current position. CacheSkinPrefab
 * lets the same skin be loaded from the bundle ahead of time. QQMonsterInitValues builds monster
 * init values from inspector fields layered over the melee minion defaults.
 */
using System;
using UnityEngine;
using Assets._Controllable._EntityPreferences;
using Assets._Controllable.BasicEntity;
using Assets._Controller;
using Assets._Controller.Basic;
using Assets._Controller.Monster;
using Assets._Maps;
using Assets._Utilities;
using Assets._Visuals;
using Assets._Manager;
using Assets._Client;
using Assets._Quest;
using QTree;
using Data;


/* Monster controllable class */
public class Monster : Mover
{
    public string baseName;
    public Monster()
        : base()
    {
    }

    public override void Awake()
    {
        base.Awake();
        EntityType = EType.Monster;
    }

    protected override void UseAttack()
    {
        base.UseAttack();

        // About 30% of attacks play the slot-3 skill cast animation instead of the normal attack
        // start; both last one AttackInterval.
        if (RandomFakeCast())
        {
            animationController.SetState(AnimState.HeroCastSkill3, AttackInterval);
        }
        else
        {
            animationController.SetState(AnimState.AttackIntervalStart, AttackInterval);
        }
    }

    private bool RandomFakeCast()
    {
        return UnityEngine.Random.value < 0.3f;
    }

    public override void Initialize(IEntityController controller, EntityInitValues initValues, Team team, int entityId = 0)
    {
        base.Initialize(controller, initValues, team, entityId);
        EntityType = EType.Monster;

        /* Reset monster entity's movement target */
        MoveTargetPosition = Position;

        // Loads the skin named by the inspector's baseName from the monster skin package.
        SkinManager.SetSkin(this, "SkinMonster", baseName);
    }

    public void CacheSkinPrefab()
    {
        // Requests the same package and name that Initialize applies.
        DataLoader.instance.LoadSkinFromBundle("SkinMonster", null, false, null, baseName);
    }
}

class QQMonsterInitValues : MonoBehaviour
{
    public float maxLife;
    public float lifeRegen;
    public float visibilityRange;
    public float attackSpeed;
    public float damage;

    public EntityInitValues InitValues
    {
        get
        {
            // Builds a new object on every read, so no two reads share one result.
            return HardcodeInitValues();
        }
    }

    private MonsterInitValues HardcodeInitValues()
    {
        // Starts from the melee minion data and overwrites only the five inspector values; every
        // other field keeps the minion default.
        MonsterInitValues iv = new MonsterInitValues(InitDataManager.instance.MinionMelee);

        iv.maxLife = maxLife;
        iv.lifeRegen = lifeRegen;
        iv.visibilityRange = visibilityRange;
        iv.attackSpeed = attackSpeed;
        iv.damage = damage;

        return iv;
    }
}
