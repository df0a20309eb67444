/*
 * Teleports the hero to a chosen point, where it damages and slows enemies, and while the skill is
 * owned it passes the hero's hits and heals on to nearby allied heroes. Activate snaps the point
 * to the pathfinding graph, moves the hero, then calls FirstHit with the damage and slow computed
 * at that moment. PostInitialize must run before the first cast: it hooks the hero's hit and
 * support events and applies customization, and until then customDmg stays 0, so all damage is 0.
 * The two event handlers share one timestamp, so any hit or heal within 0.01 s of the last handled
 * one is ignored.
 */
using System.Collections.Generic;
using UnityEngine;
using Assets._Controllable.BasicEntity;
using Assets._Controllable._EntityPreferences;
using Assets._Effects.Skills.ScriptableSkills;
using QTree;

namespace ScriptableSkills
{
    public class Charm : ScriptableSkill, IMakesDamage
    {
        enum UsedFX
        {
            Teleport,
            Nova
        }

      
        string dmgStr, slowFactorStr;
        float dmg, slowFactor;
        EntityBoost slow;
        Vector2 targetPos2D;
        float lastHandleEffectTime = 0f;


        float customDmg = 0f;
        float customRange = 0f;
        float customRadius = 0f;



        /// <summary>
        /// Recomputed on each read from the current AP scaling and customization, not the value
        /// cached by the last Activate.
        /// </summary>
        float IMakesDamage.Damage
        {
            get { return CalcFullDmg(); }
        }

        public override void Initialize(string[] commands, Skill skillParent)
        {
            base.Initialize(commands, skillParent);
            dmgStr = GetScriptableVal(0);
            slowFactorStr = GetScriptableVal(1);

            // One boost instance is reused for every target; its strength starts at 0 and is
            // overwritten per target in FirstHit, while the 3f duration stays fixed.
            slow = new EntityBoost(0f, false, BoostType.MSpeed, 3f, hero, skillParent);
        }


        void InitCustomization()
        {
            // Customization value 0 is a bonus fraction: 0.25 yields a damage multiplier of 1.25.
            customDmg = CustomizationValue(0) + 1f;
            customRange = CustomizationValue(1);
            customRadius = CustomizationValue(2);
            // Range and explosion radius are raised in place on the shared skill, so this must run
            // only once; a second call adds the bonus again.
            skillParent.Range += customRange;
            skillParent.ExplosionRange += customRadius;
            
        }

        public override bool Activate(Vector3 pos)
        {
            // Snaps the target to the nearest point on the pathfinding graph so the hero lands on
            // walkable ground, then takes the height from the height map.
            pos = AstarPath.active.GetNearest(pos).clampedPosition;
            pos.y = HeightMap.GetHeight(pos);

            // Teleport effect at the old position, then at the new one, both spawned before the
            // hero is moved.
            EffectManager.CreateFxEffect<Transform>(skillParent.FXEffects[(int)UsedFX.Teleport], Singleton<EffectManager>.instance.trans, hero.Position, Quaternion.identity, -1);
            EffectManager.CreateFxEffect<Transform>(skillParent.FXEffects[(int)UsedFX.Teleport], Singleton<EffectManager>.instance.trans, pos, Quaternion.identity, -1);
            EffectManager.CreateFxEffect<Transform>(skillParent.FXEffects[(int)UsedFX.Nova], Singleton<EffectManager>.instance.trans, pos, Quaternion.identity, -1);
            
            hero.FixedPosition = pos;

            dmg = CalcFullDmg();
            slowFactor = CalcStr(slowFactorStr);
            targetPos2D = new Vector2(pos.x, pos.z);
            FirstHit();
            

            return true;
        }

        void FirstHit()
        {
            List<Entity> entities = QuadTreeFinder.FindCircle(targetPos2D, skillParent.ExplosionRange);
            foreach (Entity hit in entities)
            {
                if (hit.IsTargetable && hit.EntityTeam != hero.EntityTeam)
                {
                    hit.Controller.HandleHit(dmg, hero, skillParent, false);

                    if (hit.IsMover)
                    {
                        // The slow is a flat speed reduction taken from the target's base speed:
                        // slowFactor 0.3 on base speed 5 gives -1.5.
                        slow.val = -slowFactor * ((Mover)hit).MoveSpeedBaseValue;
                        hit.Controller.HandleEntityBoost(slow);
                    }
                }
            }

        }

        public override void PostInitialize()
        {
            hero.Controller.onHandleHit += OnHandleHit;
            hero.Controller.onHandleSupport += OnHandleSupport;
            InitCustomization();
        }

        private void OnHandleHit(float dmg, IAttackerControllable attacker, Skill skill)
        {
            // Hits under 8 damage are ignored, and the 0.01 s window is shared with
            // OnHandleSupport through lastHandleEffectTime.
            if (dmg < 8f || lastHandleEffectTime + 0.01f > Time.time) return;
            lastHandleEffectTime = Time.time;

            List<Entity> entities = QuadTreeFinder.FindRect(hero.QuadTreePosition, 10f);

            foreach (Entity aoeTarget in entities)
            {
                if (aoeTarget.IsTargetable && aoeTarget.Id != hero.Id && aoeTarget.EntityType == EType.Hero && aoeTarget.EntityTeam == hero.EntityTeam)
                {
                    // Each other targetable allied hero in the 10-unit rectangle takes 15% of the
                    // hit, credited to the original attacker: a 100-damage hit deals 15 to each.
                    aoeTarget.Controller.HandleHit(dmg * 0.15f, attacker, skill, false);
                }
            }


        }

      

        private void OnHandleSupport(float heal, IAttackerControllable supporter, Skill skill)
        {
            // Heals from healing towers are not shared; any other heal is passed on in full to
            // nearby allied heroes, this hero excluded.
            if (supporter.EntityType == EType.HealingTower || lastHandleEffectTime + 0.01f > Time.time) return;
            lastHandleEffectTime = Time.time;

            List<Entity> entities = QuadTreeFinder.FindRect(hero.QuadTreePosition, 10f);

            foreach (Entity aoeTarget in entities)
            {
                if (aoeTarget.IsTargetable && aoeTarget.Id != hero.Id && aoeTarget.EntityType == EType.Hero && aoeTarget.EntityTeam == hero.EntityTeam)
                {
                    aoeTarget.Controller.HandleSupport(heal, supporter, skill);
                }
            }


        }


      


        float CalcFullDmg()
        {
            // E.g. base damage 80 after AP scaling with customization 0.25: 80 * 1.25 = 100.
            return ScaleToAP(CalcStr(dmgStr)) * customDmg;
        }

    }
}
