/*
 * A three-stage sword combo driven by hero.Stance: 0, 1 and 2 mark the next stage below level 4,
 * and 3, 4 and 5 at level 4 and above. Each stage dashes forward by Range, hits and stuns enemies
 * along the line, then hits enemies around the hero after HitDelay, skipping those already struck
 * by the dash. Stages one and two reset the cooldown and zero the mana cost, then after WorkTime
 * end the combo if the next stage was not used. Stage three ends it at once. The elixir state read
 * at stage one adds bleed and a forward push until FinishAction clears it. At level 4 and above,
 * the skill also adds a periodic attack boost and a chance-based armor boost on hits that come
 * from no skill.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets._Common;
using Assets._Controllable;
using Assets._Controllable.BasicEntity;
using Assets._Controllable._EntityPreferences;
using Assets._Interactables;
using Assets._Interactables.Structures;
using Assets.game;
using UnityEngine;

namespace ScriptableSkills
{
    /// <summary>
    /// Заклинание: боевая техника мечей
    /// </summary>
    public class WayOfSword : ScriptableSkill
    {
        /// <summary>
        /// Values are indices into skillParent.FXEffects.
        /// </summary>
        private enum UsedFx
        {
            Trail,
            DashImpact,
            FinalHit
        }

        /// <summary>
        /// Each event is raised at the start of its stage, before the dash.
        /// </summary>
        public event Action<WayOfSword> onFirstUse;
        public event Action<WayOfSword> onSecondUse;
        public event Action<WayOfSword> onThirdUse;

        /// <summary>
        /// HitDelay is the dash slide time, the wait before the area hit, the wait before the
        /// attack target is restored, and part of the elixir clear delay.
        /// </summary>
        public const float HitDelay = 0.5F;

        /// <summary>
        /// dmgStr is used for stages one and two, and dmgConeStr for the final stage, when Stance
        /// is 2 or 5 at dash time.
        /// </summary>
        private string dmgStr;
        private string dmgConeStr;
        private string hitRangeStr;
        private string finalHitRangeStr;

        private EntityBoost dmgBoost;
        private EntityBoost slowHaste;
        private EntityBoost bleed;
        private EntityBoost armorBoost;
        private EntityBoost stun;

        //RUNTIME        
        private List<int> victims;
        private float dmg;
        private float slowFactor;

        private bool hasElixir;
        private float customDmg;
        private float customDualWield;
        private float customSlowHaste;
        private IEntityControllable lastAtackTarget; //refreshes hero attack to 0.5 secs are elapsed 

        /// <summary>
        /// Time.time of the last armor proc; OnBeforeRecieveHit compares it with a 0 or 3 second
        /// delay.
        /// </summary>
        private float lastDeflect;

        public float GetHitRange()
        {
            return CalcStr(hitRangeStr);
        }

        public float GetFinalHitRange()
        {
            return CalcStr(finalHitRangeStr);
        }

        public override void Initialize(string[] commands, Skill skillParent)
        {
            base.Initialize(commands, skillParent);

            dmgStr = GetScriptableVal(0);
            dmgConeStr = GetScriptableVal(1);
            hitRangeStr = GetScriptableVal(2);
            finalHitRangeStr = GetScriptableVal(3);

            // The three named boosts use separate ids, NameHashCode + 9, + 10 and + 11, so they
            // stack apart from one another.
            armorBoost = new EntityBoost(1, true, BoostType.Armor, 0.1f, hero, skillParent,
                "ArmorBoost", skillParent.NameHashCode + 9, 1);
            dmgBoost = new EntityBoost(0f, true, BoostType.Attack, 5f, hero, skillParent, "AttackBoost",
                skillParent.NameHashCode + 10, 1);
            slowHaste = new EntityBoost(0f, true, BoostType.MSpeed, 2, hero, skillParent, "MoveBoost",
                skillParent.NameHashCode + 11, 1);
            bleed = new EntityBoost(1, true, BoostType.Bleeding, 5, hero, skillParent, string.Empty, -1, 1);
            stun = new EntityBoost(1f, false, BoostType.Stunned, 0.25f, hero, skillParent, string.Empty, -1, 1);

            // The cast to Hero assumes the local entity is a Hero.
            skillParent.onSkillLevelChange += OnSkillLevelChange;
            ((Hero) hero.LocalEntity).onBeforeRecieveHit += OnBeforeRecieveHit;
        }

        public override void PostInitialize()
        {
            customDmg = CustomizationValue(0) + 1f;
            customDualWield = CustomizationValue(1);
            customSlowHaste = CustomizationValue(2);
        }

        private void OnSkillLevelChange(int before, int after, Skill skill)
        {
            // Moving above level 3 shifts the stance into the 3 to 5 range; the < 3 guard keeps a
            // repeat call from adding 3 twice.
            if (after > 3)
                if (hero.Stance < 3) hero.Stance += 3;
        }

        public override void OnEnableSkill(Skill skill)
        {
            base.OnEnableSkill(skill);

            // The damage boost loop starts 3 seconds after enabling and then reschedules itself
            // every 5 seconds.
            skillParent.RunFunAfterTime(UpdateDmgBoost, 3f);
            if (skill.Level > 3)
                if (hero.Stance < 3)
                    hero.Stance += 3;
        }

        public override bool Activate()
        {
            // The current attack target is saved so RefreshAttackTarget can restore it after the
            // dashes.
            lastAtackTarget = hero.AttackTarget;
            victims = new List<int>();
            // The stance at call time picks the stage; the Set methods move it forward one frame
            // later.
            if (hero.Stance == 1 || hero.Stance == 4)
            {
                PlayStageTwo();
            }
            else if(hero.Stance == 2 || hero.Stance == 5)
            {
                PlayStageThree();
            }
            else
            {
                PlayStageOne();
                // Zeroing the mana cost after stage one makes the follow-up stages free until
                // RefreshManaCost sets it back to 1.
                skillParent.RunFunAfterTime(SetNullManaCost, 0.01F);
            }

            // The movement boost is base speed times the customization, so 300 times 0.1 gives 30,
            // and a customization of 0 gives none.
            slowHaste.val = hero.MoveSpeedBaseValue*customSlowHaste;
            hero.Controller.HandleEntityBoost(slowHaste);
            return true;
        }

        void SetNullManaCost()
        {
            skillParent.ManaCost = 0f;
        }

        private void DashAndHitForward()
        {
            // dashEnd is taken from the position before the slide and is also the end of the line
            // search and the push target.
            Vector3 dashEnd = hero.Position + hero.Trans.forward*skillParent.Range;
            hero.Controller.SlideToPosition(hero.Position + hero.Trans.forward*skillParent.Range, HitDelay);

            // The stance still holds the current stage here, because it changes only after
            // Time.deltaTime.
            this.dmg =
                ScaleToAP(CalcStr(hero.Stance == 2 || hero.Stance == 5
                                      ? dmgConeStr
                                      : dmgStr))*customDmg;
            // The search runs from the hero to dashEnd, using SecondaryRange.
            List<Entity> nears = QTree.QuadTreeFinder.FindInLine(hero.QuadTreePosition,
                                                                 new Vector2(dashEnd.x, dashEnd.z),
                                                                 skillParent.SecondaryRange);

            foreach (Entity near in nears)
            {
                if (TryHitEntity(near))
                {
                    // Ids recorded here are skipped by the area hit that follows.
                    victims.Add(near.Id);
                    near.Controller.HandleEntityBoost(stun);

                    if (hasElixir)
                    {
                        // With the elixir, victims slide to just past the dash end, one hero
                        // radius ahead.
                        near.Controller.SlideToPosition(dashEnd + hero.Trans.forward*hero.Radius, .4f);
                    }
                }
            }

            // The area hit lands HitDelay after the dash, using the final range in the last stage.
            if (hero.Stance == 2 || hero.Stance == 5)
                skillParent.RunFunAfterTime(this.UseFinalSlash, HitDelay);
            else
                skillParent.RunFunAfterTime(this.UseSlash, HitDelay);

            SkillAudioEventCode code = SkillAudioEventCode.WayOfSwordDash;

            EffectManager.CreateFxEffect(skillParent.FXEffects[(int) UsedFx.Trail], hero.Trans, hero.Position,
                                         Quaternion.identity);
            if (hero.Stance == 2 || hero.Stance == 5)
            {
                code = SkillAudioEventCode.WayOfSwordFinalDash;
                // The impact effect plays 0.38 seconds into the 0.5 second dash.
                skillParent.RunFunAfterTime(PlayFinalSlash, .38f);
            }
            else
            {
                skillParent.RunFunAfterTime(PlaySlash, 0.38f);
            }

            AudioEvent soundEvent = skillParent.GetAudioEvent(code);
            AudioManager.instance.PlaySpecialEvent(hero, soundEvent, dashEnd, float.PositiveInfinity);
        }

        void PlaySlash()
        {
            EffectManager.CreateFxEffect(skillParent.FXEffects[(int)UsedFx.DashImpact], EffectManager.instance.trans,
                                         hero.Position + hero.Trans.forward, hero.Rotation);
        }

        void PlayFinalSlash()
        {
            EffectManager.CreateFxEffect(skillParent.FXEffects[(int)UsedFx.FinalHit], EffectManager.instance.trans,
                                        hero.Position + hero.Trans.forward, hero.Rotation);
        }

        private void UseFinalSlash()
        {
            HitAround(CalcStr(finalHitRangeStr));
        }

        private void UseSlash()
        {
            HitAround(CalcStr(hitRangeStr));
        }

        /// <summary>
        /// Наносит урон сущностям в заданном радиусе. Список задетых сущностей, сохраненный до рывка, пропускается, что бы исключить повторный урон
        /// </summary>
        /// <param name="range"></param>
        private void HitAround(float range)
        {
            List<Entity> nears = QTree.QuadTreeFinder.FindCircle(hero.QuadTreePosition, range);

            foreach (Entity near in nears)
            {
                // Entities hit by this dash are skipped; TryHitEntity itself does not check
                // victims.
                if (!near.IsTargetable || near.EntityTeam == hero.EntityTeam || victims.Contains(near.Id)) continue;

                TryHitEntity(near);
            }

            // The attack target is restored another HitDelay after the area hit, about one second
            // after the dash.
            skillParent.RunFunAfterTime(this.RefreshAttackTarget, HitDelay);
        }

        /// <summary>
        /// Возвращает последнюю цель атакии после заклинания
        /// </summary>
        private void RefreshAttackTarget()
        {
            if (lastAtackTarget != null)
            {
                hero.AttackTarget = lastAtackTarget;
                hero.Trans.LookAt(lastAtackTarget.Position, Vector3.up);
            }
        }

        private bool TryHitEntity(Entity e)
        {
            // Returning false keeps allies and untargetable entities out of the victims list and
            // out of the stun.
            if (!e.IsTargetable || e.EntityTeam == hero.EntityTeam) return false;

            e.Controller.HandleHit(dmg, hero, skillParent, false);

            // Bleed needs both a mover target and an elixir read at stage one.
            if (e.IsMover && this.hasElixir)
            {
                e.Controller.HandleEntityBoost(bleed);
            }

            return true;
        }

        private void ClearCD()
        {
            // ActivationTime is pushed back one second past the cooldown so the skill reads as
            // ready: at Time 50 with cooldown 8, it is set to 41.
            skillParent.ActivationTime = Time.time - skillParent.CoolDown - 1;
        }

        #region Stance specific functions

        private void PlayStageOne()
        {
            if (onFirstUse != null) onFirstUse(this);

            // Elixir state is read once at stage one and carried through stages two and three
            // until FinishAction clears it after the last area hit has landed.
            hasElixir = GetScriptableSkill<WayOfAlchemy>(2).HasElixir();

            // This consumes the elixir only below level 4, though hasElixir was already read
            // above.
            GetScriptableSkill<WayOfAlchemy>(2).TryRemoveElixir();

            DashAndHitForward();
            // If no second use follows within WorkTime, CheckStageTwo ends the combo.
            skillParent.RunFunAfterTime(CheckStageTwo, skillParent.WorkTime);
            skillParent.RunFunAfterTime(ClearCD, Time.deltaTime);
            // The stance advances one frame later, after this activation's dash has picked its
            // damage.
            skillParent.RunFunAfterTime(SetStanceAfterOne, Time.deltaTime);
        }

        void SetStanceAfterOne()
        {
            hero.Stance = skillParent.Level<4?1:4;
        }

        private void CheckStageTwo()
        {
            // If the stance is still 1 or 4 after WorkTime, stage two never ran, so the combo
            // ends.
            if (hero.Stance == 1 || hero.Stance == 4)
            {
                FinishAction();
            }
        }

        private void PlayStageTwo()
        {
            if (onSecondUse != null) onSecondUse(this);

            DashAndHitForward();
            skillParent.RunFunAfterTime(CheckStageThree, skillParent.WorkTime);
            skillParent.RunFunAfterTime(ClearCD, Time.deltaTime);
            skillParent.RunFunAfterTime(SetStanceAfterTwo, Time.deltaTime);
        }

        void SetStanceAfterTwo()
        {
            hero.Stance = skillParent.Level < 4 ? 2 : 5;
        }

        private void CheckStageThree()
        {
            if (hero.Stance == 2 || hero.Stance == 5)
            {
                FinishAction();
            }
        }

        private void PlayStageThree()
        {
            if (onThirdUse != null) onThirdUse(this);

            DashAndHitForward();
            // FinishAction runs at once, but its stance reset and elixir clear are delayed so this
            // dash's area hit still sees them.
            FinishAction();
        }

        private void FinishAction()
        {
            skillParent.RunFunAfterTime(FinishActionStance, Time.deltaTime);
            // ActivationTime is set to now, which starts the real cooldown when the combo ends.
            skillParent.ActivationTime = Time.time;

            // Cleared once the delayed area hit of the last dash has landed.
            skillParent.RunFunAfterTime(ClearElixir, HitDelay + Time.deltaTime);

            // Mana cost is restored through GameManager 0.1 seconds later.
            GameManager.instance.StartFunctionAfterTime(RefreshManaCost, 0.1f);
        }

        private void ClearElixir()
        {
            hasElixir = false;
        }

        void RefreshManaCost()
        {
            skillParent.ManaCost = 1f;
        }

        void FinishActionStance()
        {
            // The stance returns to the base of its range, 0 below level 4 or 3 at level 4 and
            // above.
            hero.Stance = skillParent.Level<4?0:3;
        }

        #endregion

        
        #region Enchance 3

        /// <summary>
        /// The boost is 0.25 plus customDualWield, times DamageBase: a base of 100 with 0.1 gives
        /// 35.
        /// </summary>
        const float DMG_BOOST_VAL = 0.25f;
        void UpdateDmgBoost()
        {
            if (skillParent.Level > 3)
            {
                dmgBoost.val = hero.DamageBase * (DMG_BOOST_VAL + this.customDualWield);
                hero.Controller.HandleEntityBoost(dmgBoost);
            }
            // The loop reschedules itself whatever the level, so the boost starts on the next tick
            // after reaching level 4.
            skillParent.RunFunAfterTime(UpdateDmgBoost, 5f);
        }

        #endregion

        #region Enchance 4

        void OnBeforeRecieveHit(IEntityControllable arg1, float dmg, IAttackerControllable attacker, Skill skill)
        {
            // The armor proc has no cooldown while an elixir is active, and a 3 second one
            // otherwise.
            float delay = (this.GetScriptableSkill<WayOfAlchemy>(2).HasElixir()?0:3);

            // Only hits with no skill qualify, and only once the cooldown since the last proc has
            // passed.
            if(skill != null || lastDeflect + delay > Time.time) return;

            // The roll is compared to 25; a success applies the short armor boost and restarts the
            // cooldown.
            if (hero.RandomGenerator.Next(0, 100) <= 25)
            {
                hero.Controller.HandleEntityBoost(armorBoost);
                lastDeflect = Time.time;
            }
        }

        #endregion
    }
}
