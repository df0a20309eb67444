/*
 * Runs a drain aura while its bullet is alive: every second it damages nearby enemy heroes, heals
 * the hero for half the expected damage, slows the hero, and draws a beam and a marker on each
 * drained target. OnBulletSpawn starts the loop, Leech reschedules itself every second, and
 * OnBulletExplode tears down all visuals and drops the per-target table. Activate must run before
 * the bullet spawns, since it creates that table and computes the drain. Stance works as a flag
 * shared with OrgyOfSuffering: 1 means this aura is on, 2 the other one, 3 both.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Assets._Controllable.BasicEntity;
using Assets._Controllable._EntityPreferences;
using QTree;

namespace ScriptableSkills
{
    public class LifeForceLeech : ScriptableSkill
    {
        enum UsedFX
        {
            ConnLine,
            Target
        }

        /// <summary>
        /// Per-victim visuals plus acceptTime, the Leech tick at which the victim was last in
        /// range.
        /// </summary>
        public class LeechData
        {
            public Lightning lightning;
            public Transform targetEffect;
            public float acceptTime;
        }

        string lifeLeechStr;
        float lifeLeech;
        EntityBoost slow;
        Hashtable leeches;


        float customDmg = 0f;
        float customHeal = 0f;
        float customSlow = 0f;





        public override void Initialize(string[] commands, Skill skillParent)
        {
            base.Initialize(commands,skillParent);
            lifeLeechStr = commands[0];
            slow = new EntityBoost(0f, true, BoostType.MSpeed, 1f, hero, skillParent);

            // On death the bullet is force-exploded so cleanup runs; a stance below 1 stops the
            // looping aura sound.
            hero.LocalEntity.onStateChanged += OnStateChange;
            (hero.LocalEntity as Hero).onStanceChange += OnStanceCHange;
        }


        public override void PostInitialize()
        {
            customDmg = CustomizationValue(0) + 1f;
            customHeal = CustomizationValue(1) + 1f;
            customSlow = CustomizationValue(2) + 1f;
        }

        public override bool Activate()
        {
            lifeLeech = CalcStr(lifeLeechStr);
            lifeLeech = ScaleToAP(lifeLeech) * customDmg;
            // Self-slow of 60% of base speed scaled by customization: base speed 5 with customSlow
            // 1 gives -3.
            slow.val = -0.6f * hero.MoveSpeedBaseValue * customSlow;

            leeches = new Hashtable();

            return true;
        }

        public override void OnBulletSpawn(BulletEffect bullet)
        {
            base.OnBulletSpawn(bullet);
            // Sets this aura's flag without clearing the other's: 0 becomes 1 and 2 becomes 3.
            if (hero.Stance == 0) hero.Stance = 1;
            if (hero.Stance == 2) hero.Stance = 3;

            Leech();
        }

        public void Leech()
        {
            // A stunned hero ends the aura by exploding the bullet, which leads to
            // OnBulletExplode; with no bullet the loop simply stops without rescheduling.
            if (hero.IsStunned || !lastBullet)
            {
                if (lastBullet) lastBullet.ForceExplode();
                return;
            }

            hero.Controller.HandleEntityBoost(slow);

            float acceptTimeThreshold = Time.time;

            List<Entity> entities = QuadTreeFinder.FindCircle(hero.QuadTreePosition, skillParent.ExplosionRange);


            foreach (Entity victim in entities)
            {
                if (victim.IsTargetable && victim.IsMover && victim.EntityTeam != hero.EntityTeam && victim.EntityType == EType.Hero)
                {
                    // The heal uses the damage predicted by CalculateHit before the hit is
                    // applied: a predicted 40 with customHeal 1 heals 20.
                    float dmgSum = victim.CalculateHit(lifeLeech, hero, skillParent);
                    hero.Controller.HandleSupport(dmgSum * 0.5f * customHeal, hero, skillParent);
                    victim.Controller.HandleHit(lifeLeech, hero, skillParent, false);

                    LeechData data = null;

                    // Visuals are created once per victim Id and reused on later ticks.
                    if (leeches.ContainsKey(victim.Id))
                    {
                        data = (LeechData)leeches[victim.Id];
                    }
                    else
                    {
                        data = new LeechData();

                        data.lightning = EffectManager.CreateFxEffect<Transform>(skillParent.FXEffects[(int)UsedFX.ConnLine], hero.LocalEntity.MainRendererComponent.specialOffsetTransform, hero.Position, Quaternion.identity, -1).GetComponentInChildren<Lightning>();
                        data.lightning.SetTarget(victim.HitTargetTransform);
                        
                        // The beam is reparented to the hero's offset transform at zero local
                        // position so that it moves with the hero.
                        data.lightning.transform.parent = hero.LocalEntity.MainRendererComponent.specialOffsetTransform;
                        data.lightning.transform.localPosition = Vector3.zero;

                        data.targetEffect = EffectManager.CreateFxEffect<Transform>(skillParent.FXEffects[(int)UsedFX.Target], Singleton<EffectManager>.instance.trans, victim.Position, Quaternion.identity, -1);
                        // Reuses a PositionFollow already on the effect if there is one, so the
                        // marker tracks the victim's transform.
                        PositionFollow follow = data.targetEffect.gameObject.GetComponent<PositionFollow>() ?? data.targetEffect.gameObject.AddComponent<PositionFollow>();
                        follow.target = victim.Trans;

                        leeches[victim.Id] = data;
                    }

                    // Marks the victim as in range for this tick.
                    data.acceptTime = acceptTimeThreshold;
                }
            }

            foreach (LeechData leech in leeches.Values)
            {
                // Entries not marked this tick belong to victims that left range or no longer
                // qualify; their visuals are hidden but kept for reuse if the victim returns.
                if (leech.acceptTime < acceptTimeThreshold)
                {
                    leech.lightning.gameObject.SetActive(false);
                    leech.targetEffect.gameObject.SetActive(false);
                }
                else
                {
                    leech.lightning.gameObject.SetActive(true);
                    leech.targetEffect.gameObject.SetActive(true);
                }
            }

            // Starts the aura sound only if none is playing for this hero.
            SuccubSkillSupport.PlayAuraSound(hero, skillParent);

            skillParent.RunFunAfterTime(new Skill.AfterTimeRunFun(Leech), 1f);
        }

        public override void OnBulletExplode(Vector3 pos)
        {
            base.OnBulletExplode(pos);
            
            // Clears this aura's flag but keeps the other's: 3 becomes 2 and 1 becomes 0.
            if (hero.Stance == 2 || hero.Stance == 3)
            {
                hero.Stance = 2;
            }
            else
            {
                hero.Stance = 0;
            }

            foreach (LeechData leech in leeches.Values)
            {
                if (leech.lightning != null)
                {
                    leech.lightning.Release();
                    leech.lightning = null;
                }
                if (leech.targetEffect != null)
                {
                    GameObject.Destroy(leech.targetEffect.gameObject);
                    leech.targetEffect = null;
                }
            }

            // Dropped so the next Activate starts with an empty table.
            leeches = null;
        }

        void OnStateChange(EntityState before, EntityState after, IEntityControllable entity)
        {
            if (after == EntityState.Dead && lastBullet != null && !lastBullet.IsExploded)
            {
                lastBullet.ForceExplode();
            }
            
        }

        void OnStanceCHange(IHeroControllable sender, int before, int after)
        {
            // Stance 0 means neither aura is active.
            if (after < 1)
            {
                SuccubSkillSupport.StopAuraSound(hero, skillParent);
            }
        }

        
    }
}
