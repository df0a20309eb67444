/*
 * Marks enemies with stacking "Breach" boosts and turns consumed stacks into a damage-absorbing
 * shield. A bullet hit on an enemy mover adds a stack, and buildings take reduced damage without
 * one. The static helpers let TheFissure and ThePuzzle count and consume stacks. They share
 * SkillManager.OperatorBreachStacks, keyed by hero id, and lastBreachStaticStackCount, which
 * RemoveBreachStacks fills before removal. When a breach boost leaves a target, OnBreachRemove
 * converts that count into shield life, capped at a fraction of the hero's max life, and the
 * hero's damage is redirected to the shield.
 */
using UnityEngine;
using System.Collections;
using Assets._Common;
using Assets._Controllable;
using Assets._Controllable.BasicEntity;
using Assets._Controllable._EntityPreferences;

namespace ScriptableSkills
{
    public class TheBreach : ScriptableSkill
    {
        /// <summary>
        /// Shared by every instance: RemoveBreachStacks writes it before removing stacks, and
        /// whichever OnBreachRemove handler runs next reads it.
        /// </summary>
        static int lastBreachStaticStackCount;
        
        private string dmgStr;
        private string conversionPointsStr;
        private string conversionMaxLifeFactorStr;
        
        private float dmg;
        private float conversionPoints;
        private float conversionMaxLifeFactor;

        private int lastBreachStackCount;
        private ISpawnControllable lastShield;

        // CUSTOMIZATION VARIABLES
        private float customDmgScale = 0f;
        private float customRadius  = 0f;
        private float customRange = 0f;
        
        public TheBreach() { }
        
        public override void Initialize(string[] commands, Skill skillParent)
        {
            base.Initialize(commands, skillParent);

            dmgStr = GetScriptableVal(0);
            conversionPointsStr = GetScriptableVal(1);
            conversionMaxLifeFactorStr = GetScriptableVal(2);
        }

        /// <summary>
        /// The conversion values are evaluated once here, not per cast. The customization radius
        /// and range are added to the parent skill's values. The damage customization is stored
        /// plus one, so 0.25 gives a multiplier of 1.25.
        /// </summary>
        public override void PostInitialize()
        {
            base.PostInitialize();

            // DATABASE
            conversionPoints = CalcStr(conversionPointsStr);
            conversionMaxLifeFactor = CalcStr(conversionMaxLifeFactorStr);
            customDmgScale = CustomizationValue(0) + 1;
            customRadius = CustomizationValue(1);
            customRange = CustomizationValue(2);
            
            skillParent.ExplosionRange = skillParent.ExplosionRange + customRadius;
            skillParent.Range = skillParent.Range + customRange;
        }


        /// <summary>
        /// Builds an 8-second boost named "Breach", owned by the skill's sender and carrying no
        /// stat type. It is identified only by its name when counting.
        /// </summary>
        static EntityBoost CreateBreachStack(Skill skillParent)
        {
            return new EntityBoost(1, false, BoostType.None, 8, skillParent.Sender, skillParent, "Breach", skillParent.NameHashCode + 15, 3);
        }

        /// <summary>
        /// Creates the shared table on first use. On a miss the table is not filled, so each miss
        /// builds a new boost from the hero's first skill.
        /// </summary>
        static EntityBoost FindBreachStackForHero(IHeroControllable hero)
        {
            if (SkillManager.OperatorBreachStacks == null)
            {
                SkillManager.OperatorBreachStacks = new System.Collections.Hashtable();
            }

            if (SkillManager.OperatorBreachStacks.ContainsKey(hero.Id))
            {
                return (EntityBoost)SkillManager.OperatorBreachStacks[(hero.Id)];
            }
            else
            {
                return CreateBreachStack(hero.GetSkill(0));    
            }
        }
        
        /// <summary>
        /// Returns 0 for a null hero, a null target or a target that is not a mover. Otherwise it
        /// counts entries in target.NonEffectBoosts that match the breach boost's name.
        /// </summary>
        public static int GetBreachesCount(IHeroControllable hero, IEntityControllable target)
        {
            if (target == null || target.IsMover == false || hero == null)
            {
                return 0;
            }
            
            EntityBoost breachStackBoost = FindBreachStackForHero(hero);
            if (breachStackBoost != null)
            {
                return GetStackCount(breachStackBoost.name, target.NonEffectBoosts);   
            }

            return 0;
        }

        /// <summary>
        /// Removing the death handler before adding it keeps exactly one subscription per target
        /// however many stacks land. The stack visual is created only when the count reaches 1, so
        /// it appears once per run of stacks.
        /// </summary>
        public static void AddBreachStack(IHeroControllable hero, IEntityControllable target)
        {
            if (target.IsMover == false)
            {
                return;
            }
            
            EntityBoost breachStackBoost = FindBreachStackForHero(hero);
            target.Controller.HandleEntityBoost(breachStackBoost);
            target.onDeath -= OnBreachTargetDeath;
            target.onDeath += OnBreachTargetDeath;

            if (GetStackCount(breachStackBoost.name, target.NonEffectBoosts) == 1) {
                EffectManager.CreateStack(hero.GetSkill(0).StackEffects[0], breachStackBoost.name, target, true);  
            }
        }

        /// <summary>
        /// Removes only the first boost named exactly "Breach" and then stops.
        /// </summary>
        static void OnBreachTargetDeath(IEntityControllable target)
        {
            target.onDeath -= OnBreachTargetDeath;
            for (int i = 0; i < target.NonEffectBoosts.Count; i++)
            {
                if (target.NonEffectBoosts[i].name == "Breach") {
                    target.Controller.HandleRemoveEntityBoost(target.NonEffectBoosts[i]);
                    break;
                }
            }
        }

        /// <summary>
        /// Saves the count to the static field before the removal so the count is still available
        /// when OnBreachRemove runs. Nothing happens when the target has no stacks.
        /// </summary>
        public static void RemoveBreachStacks(IHeroControllable hero, IEntityControllable target)
        {
            EntityBoost breachStackBoost = FindBreachStackForHero(hero);
            int breachStacksCount = GetStackCount(breachStackBoost.name, target.NonEffectBoosts);
            if (breachStacksCount > 0)
            {
                lastBreachStaticStackCount = breachStacksCount;
                target.Controller.HandleRemoveEntityBoost(breachStackBoost);
                target.onDeath -= OnBreachTargetDeath;
            }
        }

        /// <summary>
        /// Drops this hero's entry so a later lookup for the same id builds a fresh stack boost.
        /// </summary>
        public override void OnSkillDestroy()
        {
            base.OnSkillDestroy();
            if (SkillManager.OperatorBreachStacks != null && hero != null)
            {
                SkillManager.OperatorBreachStacks.Remove(hero.Id);   
            }
        }

        /// <summary>
        /// Ignores boosts owned by other heroes or without "Breach" in their name. It unsubscribes
        /// at the end, so each subscription converts once. A living shield is reused, and a missing
        /// or dead one is replaced. For example, 3 stacks × 50 points = 150, plus 100 remaining
        /// shield life = 250, capped at 1000 max life × 0.2 = 200. The shield's lost life is then
        /// set to MaxLife − 200.
        /// </summary>
        void OnBreachRemove(IEntityControllable entity, EntityBoost boost)
        {
            if (boost.Owner.Id != hero.Id || boost.name.Contains("Breach") == false)
                return;
            
            lastBreachStackCount = lastBreachStaticStackCount;
            if (lastShield == null || lastShield.State == EntityState.Dead)
            {
                lastShield = SpawnManager.instance.CreateSpawn(skillParent, hero.Position, skillParent.skillData.usedSpawns[0], OnShieldCreate);
                if (lastShield != null)
                {
                    // Passes the owning hero's id to the spawn as its only command.
                    lastShield.Commands = new string[]{hero.Id.ToString()};
                }
            }
            
            if (lastShield != null)
            {
                float additionalLife = lastBreachStackCount * conversionPoints;

                float totalAdditionalLife = additionalLife + lastShield.Life;
                if (totalAdditionalLife > (hero.MaxLife * conversionMaxLifeFactor))
                {
                    totalAdditionalLife = (hero.MaxLife * conversionMaxLifeFactor);
                }
                
                lastShield.Controller.SetLostEntityLife(lastShield.MaxLife - totalAdditionalLife);
            }
            
            entity.LocalEntity.onBoostRemove -= OnBreachRemove;
        }

        /// <summary>
        /// Called by SpawnManager with the new shield. All of the hero's incoming damage, at factor
        /// 1, is redirected to it.
        /// </summary>
        void OnShieldCreate(ISpawnControllable spawn)
        {
            lastShield = spawn;

            DamageRedirectInfo damageRedirectInfo = new DamageRedirectInfo();
            damageRedirectInfo.dmgFactor = 1;
            damageRedirectInfo.target = lastShield;
            hero.Controller.AddDamageRedirection(damageRedirectInfo);
        }

        /// <summary>
        /// Damage is fixed at cast time, so bullets that land later use the ability power from the
        /// moment of activation.
        /// </summary>
        public override bool Activate (Vector3 pos)
        {
            dmg = ScaleToAP(CalcStr(dmgStr)) * customDmgScale;

            return true;
        }

        /// <summary>
        /// Allies are ignored. A building takes a quarter of the damage and gets no stack; for
        /// example 200 becomes 50. Other enemies get a stack, and the remove handler is
        /// unsubscribed before it is subscribed so it stays single.
        /// </summary>
        public override void OnBulletHit (IEntityControllable target)
        {
            base.OnBulletHit(target);
            
            if (target.EntityTeam != hero.EntityTeam)
            {
                float realDmg = dmg;
                if (target.IsBuilding)
                {
                    realDmg *= 0.25f;
                }
                else
                {
                    AddBreachStack(hero, target);
                    target.LocalEntity.onBoostRemove -= OnBreachRemove;
                    target.LocalEntity.onBoostRemove += OnBreachRemove;
                }

                target.Controller.HandleHit(realDmg, hero, skillParent);
            }
        }
    }
}
