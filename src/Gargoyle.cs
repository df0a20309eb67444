/*
 * A moving spawn that drops into place and receives an attack boost from its owner's ability
 * power. PostInitialize applies the boost and lifts the main renderer dropOffset above the entity.
 * Each UpdateEntity then lowers the renderer by dropSpeed until it is no longer above zero. Hits
 * without a skill are replaced by half its maximum life, and Pop returns it to the entity pool.
 */
using UnityEngine;
using Assets._Client;
using Assets._Controllable._EntityPreferences;
using Assets._Controllable.BasicEntity;
using Assets._Controller;

public class Gargoyle: MovingSpawn
{
    public float dropSpeed = 0.1f;
    public float dropOffset = 2;
    private Transform mainRendererTrans;

    public Gargoyle()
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
        var owner = (IHeroControllable)SpawnOwner;
        // Attack boost worth 35% of the owner's AbilityPower, linked to the owner's slot-2 skill;
        // AbilityPower 200 gives 70.
        EntityBoost boostAttack = new EntityBoost(
            owner.AbilityPower * 0.35f, 
            true, 
            BoostType.Attack, 
            10f, 
            owner,
            owner.GetSkill(2),
            "",
            -1,
            1
        );
        Controller.HandleEntityBoost(boostAttack);

        if (MainRenderer)
        {
            mainRendererTrans = MainRendererComponent.transform;
            mainRendererTrans.localPosition = new Vector3(0, dropOffset, 0);
        }
    }

    public override void UpdateEntity(bool updateState)
    {
        base.UpdateEntity(updateState);
        if (mainRendererTrans)
        {
            // With the defaults 2 and 0.1, the renderer lands after about 20 updates; the last
            // step may end a little below zero.
            if (mainRendererTrans.localPosition.y > 0)
            {
            mainRendererTrans.localPosition = new Vector3(0, mainRendererTrans.localPosition.y - dropSpeed, 0);
            }
        }
    }

    public override float CalculateHit(float dmg, IAttackerControllable attacker, Skill skill)
    {
        if (skill != null)
        {
            return base.CalculateHit(dmg, attacker, skill);
        }
        // Any hit without a skill yields just over half of MaxLife regardless of dmg, so two such
        // hits exceed it.
        return MaxLife * 0.50001f; // deadge immediate
    }

    public override void Pop()
    {
        // Puts the object back in the pool instead of calling base.Pop.
        PersistentSingleton<PoolForEnTities>.instance.PutBack(this);
    }
}
