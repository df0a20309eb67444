/*
 * An attacking spawn that explodes when it dies, stunning and damaging enemies around its owner.
 * The commands supply the stun time and the base explosion damage. PostInitialize subscribes the
 * death handler and forwards clicks on the tower to the owner. On death, the damage is the base
 * plus the owner's AbilityPower, and the effects reach enemies within 4.5 units of the owner, not
 * of the tower.
 */
using System.Collections.Generic;
using UnityEngine;
using Assets._Client;
using Assets._Controllable._EntityPreferences;
using Assets._Controllable.BasicEntity;
using Assets._Controller;
using QTree;

public class TowerOfMadness: AttackingSpawn
{
    public Transform explodePrefab;

    private string[] commands;
    private float stunTime;
    private float explosionDmg;

    public TowerOfMadness()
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
        this.onStateChanged += OnTowerStateChange;
        if (clickableObject)
        {
            // Clicking the tower acts as a click on the owner's entity.
            clickableObject.onClick = SpawnOwner.LocalEntity.ReactOnClick;
        }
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
            // commands[0] is the stun time and commands[1] the explosion damage; a failed parse
            // logs an error and leaves the value at 0, since TryParse writes 0 on failure.
            if (!float.TryParse(commands[0], out stunTime))
            {
                Debug.LogError("Unable to parse command!! " + commands[0]);
            }
            if (!float.TryParse(commands[1], out explosionDmg))
            {
                Debug.LogError("Unable to parse command!! " + commands[1]);
            }
        }
    }

    public void OnTowerStateChange(EntityState before, EntityState after, IEntityControllable entity)
    {
        if (after == EntityState.Dead)
        {
            if (explodePrefab != null)
            {
                Instantiate(explodePrefab, Trans.position, Trans.rotation);
            }

            IHeroControllable owner = (IHeroControllable)SpawnOwner;
            // Resets the owner's scale to 1.
            SpawnOwner.Trans.localScale = Vector3.one;

            Vector2 ownerPos = new Vector2(owner.Position.x, owner.Position.z);
            float explosionDmgSum = explosionDmg;
            // e.g. an explosionDmg of 120 and AbilityPower of 80 give 200.
            explosionDmgSum += owner.AbilityPower;

            // One stun boost, carrying stunTime and linked to the owner's slot-3 skill, shared by
            // every stunned target.
            EntityBoost entityStuned = new EntityBoost(1, false, BoostType.Stunned, stunTime, owner, owner.GetSkill(3), "Tower of Madness explosion", -1, 1);

            // A circle in the ground plane, built from the x and z of the owner's position, with
            // radius 4.5.
            List<Entity> colliders = QuadTreeFinder.FindCircle(ownerPos, 4.5f);
            foreach (var sphereCollider in colliders)
            {
                Entity entityCollider = sphereCollider as Entity;
                // Everything on the owner's team is skipped, the owner included.
                if (entityCollider.EntityTeam == owner.EntityTeam)
                {
                    continue;
                }
                // Only minions and heroes are stunned, but the hit that follows reaches every
                // enemy found.
                if (entityCollider.EntityType == EType.Minion ||
                    entityCollider.EntityType == EType.Hero)
                {
                    //apply stun
                    entityCollider.Controller.HandleEntityBoost(entityStuned);
                }
                    entityCollider.Controller.HandleHit(explosionDmgSum, owner, owner.GetSkill(3));
            }
        }
    }
}
