/*
 * Mirrors a healing tower and adds its aura effect on each tick where the base UpdateRegen reports
 * a regen. Entities inside a square around the tower are split by team: enemies take damage plus
 * the tower's enemy boosts, and allies receive its friendly boosts.
 */
using Assets._Controllable.BasicEntity;
using Assets._Client;
using Assets._Controllable.HealingTower;
using System.Collections.Generic;
using UnityEngine;

internal class HealingTowerSlaveController : AttackerSlaveController {
    public HealingTowerSlaveController() {
    }

    public override IEntityControllable Entity {
        get {
            return this.HealingTower;
        }
    }

    protected override IAttackerControllable Attacker {
        get {
            return this.HealingTower;
        }
    }

    protected IHealingTowerControllable HealingTower { get; set; }

    public override void Initialize() {
        this.HealingTower = GetEntityComponent<Assets._Controllable.HealingTower.HealingTower>();
        base.Initialize();
    }

    public override bool UpdateRegen() {
        if (base.UpdateRegen()) {
            Assets._Controllable.HealingTower.HealingTower healingTower = (Assets._Controllable.HealingTower.HealingTower)this.HealingTower.LocalEntity;
            // The query is a square of side 2 × ExplosionRange centred on the tower. For example,
            // range 5 at x 10, z 20 searches from (5, 15) over 10 × 10. Its corners lie outside
            // the range circle and are still included.
            List<Entity> entityList = QTree.QuadTreeFinder.FindRect(healingTower.Position.x - healingTower.skillAura.ExplosionRange,
                healingTower.Position.z - healingTower.skillAura.ExplosionRange,
                healingTower.skillAura.ExplosionRange * 2,
                healingTower.skillAura.ExplosionRange * 2);

            foreach (Entity entity in entityList) {
                // Enemies are hit only when the tower itself is not neutral. Damage is 30% of the
                // victim's max life plus its own regen, so max life 1000 and regen 5 gives 305. A
                // neutral tower boosts every entity in range that is not attacking, and a team
                // tower boosts its own team.
                if (entity.EntityTeam != healingTower.EntityTeam && healingTower.EntityTeam != Team.Neutral) {
                    entity.Controller.HandleHit(entity.MaxLife * 0.3f + entity.LifeRegen, this.HealingTower);
                    entity.Controller.HandleEntityBoosts(healingTower.enemyBoosts);
                } else if ((healingTower.EntityTeam == Team.Neutral && entity.State != EntityState.Attack) || entity.EntityTeam == healingTower.EntityTeam) {
                    entity.Controller.HandleEntityBoosts(healingTower.boosts);
                }
            }
            // Returns true only on ticks where the base regen ran and the aura was applied.
            return true;
        }
        return false;
    }
}
