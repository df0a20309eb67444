/*
 * Four consumable skills that act only on the casting hero. Initialize reads their description
 * strings and builds reusable boosts. Activate recomputes the values from the hero's current
 * stats, applies a heal or boosts, and spawns one effect that follows the hero. The flask kind is
 * parsed case-insensitively from the skill description. Enum.Parse throws if the text is not a
 * PotionFlask name.
 */
using UnityEngine;
using Assets._Common;
using Assets._Controllable;
using Assets._Controllable.BasicEntity;
using Assets._Controllable._EntityPreferences;

namespace ScriptableSkills
{
    /// <summary>
    /// Heals the hero by a fraction of max life; for example a factor of 0.3 on 1000 max life heals
    /// 300.
    /// </summary>
    public class GreenHealingPotion : ScriptableSkill
    {
        string healFactorStr;
        float healFactor;
        PotionFlask flask;

        public GreenHealingPotion() { }

        public override void Initialize(string[] commands, Skill skillParent)
        {
            base.Initialize(commands, skillParent);

            healFactorStr = GetScriptableVal(SkillDescriptionStatisticType.Heal);
            flask = (PotionFlask)System.Enum.Parse(typeof(PotionFlask), GetScriptableVal(SkillDescriptionStatisticType.PotionFlask), true);
        }

        public override bool Activate()
        {
            // The factor is recalculated on each use, so a change in the values CalcStr reads
            // between uses is picked up.
            healFactor = CalcStr(healFactorStr);
            hero.Controller.HandleSupport(hero.MaxLife * healFactor, hero, skillParent);

            // The effect is created under the EffectManager root. PositionFollow then keeps it on
            // the hero, and GetOrAddComponent reuses an existing follower on the prefab.
            Transform fx = EffectManager.CreateFxEffect<Transform>(skillParent.FXEffects[0], EffectManager.instance.trans, hero.Position);
            fx.gameObject.GetOrAddComponent<PositionFollow>().target = hero.Trans;

            return true;
        }
    }

    /// <summary>
    /// Adds an instant heal plus 5-second life and mana regeneration at 7.5% of max life and max
    /// mana. A Mini flask halves both the heal and the regeneration. For example, 800 max life with
    /// a factor of 0.2 heals 160 and regenerates 60; from a Mini flask it heals 80 and regenerates
    /// 30.
    /// </summary>
    public class GreenRefreshingPotion : ScriptableSkill
    {
        string healFactorStr;
        float healFactor;
        PotionFlask flask;
        EntityBoost hpRegen;
        EntityBoost manaRegen;

        public GreenRefreshingPotion() { }

        public override void Initialize(string[] commands, Skill skillParent)
        {
            base.Initialize(commands, skillParent);

            healFactorStr = GetScriptableVal(SkillDescriptionStatisticType.Heal);
            flask = (PotionFlask)System.Enum.Parse(typeof(PotionFlask), GetScriptableVal(SkillDescriptionStatisticType.PotionFlask), true);

            // The 0 values are overwritten on each Activate because they depend on the hero's
            // current max life and max mana.
            hpRegen = new EntityBoost(0, true, BoostType.LifeRegen, 5, hero, skillParent, string.Empty);
            manaRegen = new EntityBoost(0, true, BoostType.ManaRegen, 5, hero, skillParent, string.Empty);
        }

        public override bool Activate()
        {
            healFactor = CalcStr(healFactorStr);

            if (this.flask == PotionFlask.Mini)
            {
                healFactor *= 0.5f;
            }

            hero.Controller.HandleSupport(hero.MaxLife * healFactor, hero, this.skillParent);

            hpRegen.val = hero.MaxLife * 0.075f;
            manaRegen.val = hero.MaxMana * 0.075f;
            if (flask == PotionFlask.Mini)
            {
                hpRegen.val *= 0.5f;
                manaRegen.val *= 0.5f;
            }

            hero.Controller.HandleEntityBoost(hpRegen);
            hero.Controller.HandleEntityBoost(manaRegen);


            Transform fx = EffectManager.CreateFxEffect<Transform>(skillParent.FXEffects[0], EffectManager.instance.trans, hero.Position);
            fx.gameObject.GetOrAddComponent<PositionFollow>().target = hero.Trans;

            return true;
        }
    }

    /// <summary>
    /// Grants 8-second ability-power and movement-speed boosts scaled from the hero's stats at the
    /// moment of use. For example, 200 ability power with a factor of 0.1 adds 20.
    /// </summary>
    public class BlackthornNCoffe : ScriptableSkill
    {
        string boostFactorStr;
        string mSpeedBoostFactorStr;
        PotionFlask flask;
        EntityBoost powerBoost;
        EntityBoost mSpeedBoost;

        public BlackthornNCoffe() { }

        public override void Initialize(string[] commands, Skill skillParent)
        {
            base.Initialize(commands, skillParent);

            boostFactorStr = GetScriptableVal(SkillDescriptionStatisticType.PowerBoost);
            mSpeedBoostFactorStr = GetScriptableVal(SkillDescriptionStatisticType.MovementSpeedBonus);
            flask = (PotionFlask)System.Enum.Parse(typeof(PotionFlask), GetScriptableVal(SkillDescriptionStatisticType.PotionFlask), true);

            powerBoost = new EntityBoost(0, true, BoostType.AbilityPower, 8, hero, skillParent, string.Empty);
            mSpeedBoost = new EntityBoost(0, true, BoostType.MSpeed, 8, hero, skillParent, string.Empty);

        }

        public override bool Activate()
        {
            float boostFactor = CalcStr(boostFactorStr);
            powerBoost.val = hero.AbilityPower * boostFactor;
            hero.Controller.HandleEntityBoost(powerBoost);

            // boostFactor is reused for the second statistic, which scales base move speed rather
            // than current move speed.
            boostFactor = CalcStr(mSpeedBoostFactorStr);
            mSpeedBoost.val = hero.MoveSpeedBaseValue * boostFactor;
            hero.Controller.HandleEntityBoost(mSpeedBoost);

            Transform fx = EffectManager.CreateFxEffect<Transform>(skillParent.FXEffects[0], EffectManager.instance.trans, hero.Position);
            fx.gameObject.GetOrAddComponent<PositionFollow>().target = hero.Trans;

            return true;
        }
    }

    /// <summary>
    /// Grants 8-second attack and vampirism boosts. The vampirism value is 1, or 0.5 for a Mini
    /// flask, fixed at Initialize. The attack bonus is DamageBase × factor, for example 50 × 0.2 =
    /// 10.
    /// </summary>
    public class DualColorTabbaco : ScriptableSkill
    {
        string dmgFactorStr;
        float dmgFactor;
        PotionFlask flask;
        EntityBoost vampBoost;
        EntityBoost dmgBoost;

        public DualColorTabbaco() { }

        public override void Initialize(string[] commands, Skill skillParent)
        {
            base.Initialize(commands, skillParent);

            // Unlike the other potions, the damage factor comes from the first command, so
            // commands must hold at least one element.
            dmgFactorStr = commands[0];
            flask = (PotionFlask)System.Enum.Parse(typeof(PotionFlask), GetScriptableVal(SkillDescriptionStatisticType.PotionFlask), true);

            dmgBoost = new EntityBoost(0, true, BoostType.Attack, 8, hero, skillParent, string.Empty);
            vampBoost = new EntityBoost(1, true, BoostType.Vampirism, 8, hero, skillParent, string.Empty);

            if (flask == PotionFlask.Mini)
            {
                vampBoost.val = 0.5f;
            }
        }

        public override bool Activate()
        {
            dmgFactor = CalcStr(dmgFactorStr);
            dmgBoost.val = hero.DamageBase * dmgFactor;
            hero.Controller.HandleEntityBoost(dmgBoost);

            hero.Controller.HandleEntityBoost(vampBoost);


            Transform fx = EffectManager.CreateFxEffect<Transform>(skillParent.FXEffects[0], EffectManager.instance.trans, hero.Position);
            fx.gameObject.GetOrAddComponent<PositionFollow>().target = hero.Trans;

            return true;
        }
    }
}
