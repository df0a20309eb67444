/*
 * A ground-targeted skill that drops a meteor, slows and damages enemies its bullet hits, and then
 * summons a named unit where the bullet explodes. When that unit dies, it deals damage again to
 * enemies around it. Activate computes dmg and slowFactor from the scripted strings. The bullet
 * callbacks and the unit's death explosion then read those shared fields, so a newer cast changes
 * the values used by units summoned earlier. Separately, two "Debris" armor and magic-resist
 * boosts are built one second after PostInitialize. While enabled, the skill re-grants them every
 * ten seconds, and it cuts the count back when the hero dies.
 */
using System.Collections.Generic;
using Assets._Common;
using Assets._Controllable;
using Assets._Controllable.BasicEntity;
using Assets._Controllable._EntityPreferences;
using Assets.game;
using UnityEngine;

namespace ScriptableSkills
{
    public class SummonGargoyles : ScriptableSkill
    {
        /// <summary>
        /// Values are cast to int and used as indices into skillParent.FXEffects, so the order must
        /// match that array.
        /// </summary>
        private enum UsedFx
        {
            Meteor,
            Blast
        }

        /// <summary>
        /// The three scripted strings are kept unevaluated and passed through CalcStr at each
        /// activation.
        /// </summary>
        private string gargoyleCountStr;
        private string skyDamageStr;
        private string slowFactorStr;

        /// <summary>
        /// The spawn name is passed to SpawnManager.CreateSpawn when the bullet explodes.
        /// </summary>
        private string spawnName;

        /// <summary>
        /// Null until DebrisInit runs, which is one second after PostInitialize; UpdateDebrisGrab
        /// checks golemStackA for null before applying either boost.
        /// </summary>
        private EntityBoost golemStackA;
        private EntityBoost golemStackR;

        /// <summary>
        /// A single slow boost is shared by every target; its val is overwritten for each target in
        /// OnBulletHit just before it is applied.
        /// </summary>
        private EntityBoost slow;

        //RUNTIME
        private float dmg;
        private float slowFactor;

        /// <summary>
        /// Holds only the most recent spawn; earlier spawns keep their death handler but are no
        /// longer referenced here.
        /// </summary>
        private ISpawnControllable lastGargoyle;
        /// <summary>
        /// Stores the position for SpawnGargoyle, which runs after a delay and takes no arguments.
        /// </summary>
        private Vector3 lastBulletExplodePos;

        /// <summary>
        /// Customization values are read in PostInitialize and stay fixed after that.
        /// </summary>
        float customDmgScale;
        float customSlow;
        float customRadius;

        public override void Initialize(string[] commands, Skill skillParent)
        {
            base.Initialize(commands, skillParent);

            // Scripted value indices 0 to 3 are bound, in order, to count, damage, slow factor and
            // spawn name.
            gargoyleCountStr = GetScriptableVal(0);
            skyDamageStr = GetScriptableVal(1);
            slowFactorStr = GetScriptableVal(2);
            spawnName = GetScriptableVal(3);

            // The 0 value is set per target in OnBulletHit; the 2 second duration is extended by
            // customSlow in PostInitialize.
            slow = new EntityBoost(0, false, BoostType.MSpeed, 2f, hero, skillParent);
        }

        public override void PostInitialize()
        {
            base.PostInitialize();
            // Deferred by one second; until DebrisInit runs, the periodic grab applies nothing.
            skillParent.RunFunAfterTime(DebrisInit, 1);
            // Adding 1 makes a customization of 0 leave damage unchanged, and 0.2 multiplies it by
            // 1.2.
            customDmgScale = CustomizationValue(0) + 1f;
            customSlow = CustomizationValue(1);
            customRadius = CustomizationValue(2);

            // The enlarged ExplosionRange also sets the radius of the summoned unit's death
            // explosion.
            skillParent.ExplosionRange = skillParent.ExplosionRange + customRadius;
            slow.activeTime += customSlow;
        }

        private void DebrisInit()
        {
            // Both boosts share the "Debris" name and the NameHashCode + 11 id, and they are tied
            // to the hero's skill at index 3.
            golemStackR = new EntityBoost(0.01f, true, BoostType.Armor, 10000f, hero, hero.GetSkill(3), "Debris", this.skillParent.NameHashCode + 11, 20);
            golemStackA = new EntityBoost(0.01f, true, BoostType.MagicResist, 10000f, hero, hero.GetSkill(3), "Debris", this.skillParent.NameHashCode + 11, 20);

            hero.LocalEntity.onStateChanged += delegate(EntityState before, EntityState after, IEntityControllable entity)
                                                   {
                                                       if (after == EntityState.Dead)
                                                       {
                                                           // Debris stacks are counted only in ArmorBoosts and
                                                           // halved with integer division, so 7 stacks give idx
                                                           // 3.
                                                           int idx = GetStackCount("Debris", hero.ArmorBoosts)/2;
                                                           // Both boosts are removed and then re-applied idx
                                                           // times each, leaving the hero with half the earlier
                                                           // stacks, rounded down.
                                                           hero.Controller.HandleRemoveEntityBoost(golemStackA);
                                                           hero.Controller.HandleRemoveEntityBoost(golemStackR);
                                                           for (int i = 0; i < idx; i++)
                                                           {
                                                               hero.Controller.HandleEntityBoost(golemStackA);
                                                               hero.Controller.HandleEntityBoost(golemStackR);
                                                           }
                                                       }
                                                   };
        }

        public override void OnEnableSkill(Skill skill)
        {
            base.OnEnableSkill(skill);

            // The first grab comes ten seconds after enabling; UpdateDebrisGrab then schedules
            // itself again.
            skillParent.RunFunAfterTime(UpdateDebrisGrab, 10f);
        }

        void UpdateDebrisGrab()
        {
            if (golemStackA != null)
            {
                hero.Controller.HandleEntityBoost(golemStackA);
                hero.Controller.HandleEntityBoost(golemStackR);
            }

            // The method reschedules itself, so one grab of each boost happens every ten seconds
            // for as long as the loop runs.
            skillParent.RunFunAfterTime(UpdateDebrisGrab, 10f);
        }

        public override bool Activate(Vector3 pos)
        {
            dmg = CalcStr(skyDamageStr);
            // AP scaling is applied first and then the customization multiplier; the result is
            // also used later by the death explosion.
            dmg = ScaleToAP(dmg)*customDmgScale;
            slowFactor = CalcStr(slowFactorStr);

            // The target's height is snapped to the terrain so the meteor effect sits on the
            // ground.
            pos.y = HeightMap.GetHeight(pos);

            Transform fx = EffectManager.CreateFxEffect(skillParent.FXEffects[(int) UsedFx.Meteor],
                                                 EffectManager.instance.trans, pos,
                                                 Quaternion.identity);

            FindAndSetCustomizationForVFX(fx);

            return true;
        }

        public override void OnBulletHit(IEntityControllable target)
        {
            base.OnBulletHit(target);
            // Allies and buildings take neither slow nor damage.
            if (target.EntityTeam == hero.EntityTeam || target.IsBuilding) return;

            if (target.IsMover)
            {
                IMoverControllable m = ((IMoverControllable) target);
                // The slow is negative base move speed times slowFactor: a base of 300 and a
                // factor of 0.3 give -90.
                slow.val = -m.MoveSpeedBaseValue*slowFactor;
                target.Controller.HandleEntityBoost(slow);
            }

            // Damage lands on any enemy non-building, even one that is not a mover and so got no
            // slow.
            target.Controller.HandleHit(dmg, hero, skillParent, false);
        }

        public override void OnBulletExplode(Vector3 pos)
        {
            base.OnBulletExplode(pos);
            lastBulletExplodePos = pos;

            // The spawn waits 0.05 seconds; a second explosion within that window overwrites
            // lastBulletExplodePos before the first spawn reads it.
            skillParent.RunFunAfterTime(SpawnGargoyle, .05f);
        }

        private void SpawnGargoyle()
        {
            SpawnManager.instance.CreateSpawn(skillParent, lastBulletExplodePos, spawnName, OnGargoyleSpawn);
        }

        public void OnGargoyleSpawn(ISpawnControllable spawn)
        {
            lastGargoyle = spawn;
            // Removing the handler before adding it keeps it from being attached twice to the same
            // spawn.
            lastGargoyle.onDeath -= OnGargoyleDeath;
            lastGargoyle.onDeath += OnGargoyleDeath;
        }

        public void OnGargoyleDeath(IEntityControllable gargoyle)
        {
            // The handler detaches itself so the death explosion fires at most once per unit.
            gargoyle.onDeath -= OnGargoyleDeath;
            OnGargoyleDeathExplode(gargoyle);
        }

        private void OnGargoyleDeathExplode(IEntityControllable gargoyle)
        {
            // The search is on the XZ plane, centered on the dead unit, with the skill's
            // ExplosionRange.
            List<Entity> nears = QTree.QuadTreeFinder.FindCircle(
                new Vector2(gargoyle.Position.x, gargoyle.Position.z),
                skillParent.ExplosionRange);

            foreach (Entity near in nears)
            {
                if (!near.IsTargetable || near.EntityTeam == hero.EntityTeam || near.IsBuilding ||
                    near.State == EntityState.Dead) continue;

                // Hits use the current dmg field, which holds the value from the latest Activate
                // and not necessarily the one that summoned this unit.
                near.Controller.HandleHit(dmg, hero, skillParent, false);
            }

            EffectManager.CreateFxEffect(skillParent.FXEffects[(int) UsedFx.Blast], EffectManager.instance.trans,
                                         gargoyle.Position, Quaternion.identity);
        }
    }
}
