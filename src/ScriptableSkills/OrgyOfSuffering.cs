/*
 * Runs a damage aura while its bullet is alive and charges the hero health each second.
 * OnBulletSpawn sets the stance flag 2 (3 if the leech aura is also on) and starts OrgyLeech,
 * which charges the hero hpCost, hits enemy heroes within ExplosionRange for dmg, and reschedules
 * itself every second until the hero is stunned or the bullet is gone. OnBulletExplode clears the
 * flag again.
 */
using System.Collections.Generic;
using UnityEngine;
using Assets._Controllable.BasicEntity;
using QTree;

namespace ScriptableSkills
{
    public class OrgyOfSuffering : ScriptableSkill
    {
        string dmgStr, hpCostStr;
        float dmg, hpCost;

        float customDmg = 0f;
        float customSelfDmg = 0f;
        float customRadius = 0f;

        

        public override void Initialize(string[] commands, Skill skillParent)
        {
            base.Initialize(commands, skillParent);
            dmgStr = commands[0];
            hpCostStr = commands[1];
        }


        public override void PostInitialize()
        {
            customDmg = CustomizationValue(0) + 1f;
            customSelfDmg = CustomizationValue(1) + 1f;
            customRadius = CustomizationValue(2);
            skillParent.ExplosionRange += customRadius;
        }

        public override bool Activate()
        {
            dmg = CalcStr(dmgStr);
            dmg = ScaleToAP(dmg) * customDmg;
            // The self-cost is scaled by its own customization, not by AP: base 20 with
            // customization 0.5 costs 30 per tick.
            hpCost = CalcStr(hpCostStr) * customSelfDmg;

            return true;
        }

        public override void OnBulletSpawn(BulletEffect bullet)
        {
            base.OnBulletSpawn(bullet);
            if (hero.Stance == 0) hero.Stance = 2;
            if (hero.Stance == 1) hero.Stance = 3;

            OrgyLeech();
        }

        public void OrgyLeech()
        {
            if (hero.IsStunned || !lastBullet)
            {
                // When stunned, the bullet is exploded, which ends the aura through
                // OnBulletExplode.
                if (lastBullet) lastBullet.ForceExplode();
                return;
            }

            // The cost is applied as negative support from the hero to itself.
            hero.Controller.HandleSupport(-hpCost, hero, skillParent);

            List<Entity> entities = QuadTreeFinder.FindCircle(hero.QuadTreePosition, skillParent.ExplosionRange);

            foreach (Entity victim in entities)
            {
                if (victim.IsTargetable && victim.IsMover && victim.EntityTeam != hero.EntityTeam && victim.EntityType == EType.Hero)
                {
                    victim.Controller.HandleHit(dmg, hero, skillParent, false);
                }
            }

            SuccubSkillSupport.PlayAuraSound(hero, skillParent);
            skillParent.RunFunAfterTime(new Skill.AfterTimeRunFun(OrgyLeech), 1f);
        }


        public override void OnBulletExplode(Vector3 pos)
        {
            base.OnBulletExplode(pos);
            // Keeps the leech flag: 3 becomes 1 and 2 becomes 0.
            if (hero.Stance == 1 || hero.Stance == 3)
            {
                hero.Stance = 1;
            }
            else
            {
                hero.Stance = 0;
            }
        }
    }
}
