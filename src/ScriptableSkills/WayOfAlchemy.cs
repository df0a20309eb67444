/*
 * A self-buff that applies a named "WoAElixir" attack boost, can heal the hero, and shows a
 * following aura and a rim glow for the boost's duration. Other skills call HasElixir,
 * TryRemoveElixir, CalcDmg and CalcSlowFactor to check for the elixir, consume it and read its
 * scripted values. TrueRemoveElixir removes the boost, releases the aura and hides the rim; the
 * hero's death triggers it.
 */
using Assets._Common;
using Assets._Controllable;
using Assets._Controllable.BasicEntity;
using Assets._Controllable._EntityPreferences;
using Assets.game;
using UnityEngine;

namespace ScriptableSkills
{
    public class WayOfAlchemy : ScriptableSkill
    {                

        private string slowFactorStr;
        private string dmgStr;

        private string attackBonusStr;

        private EntityBoost elixir;
        /// <summary>
        /// This field is kept so the aura can be released early when the elixir is removed before
        /// its timer runs out.
        /// </summary>
        private Autodestroy lastAuraADestroy;

        private float customDmg;
        private float customUptime;
        private float customHeal;

        /// <summary>
        /// Indexed by Level - 1, so level 1 gives rim alpha 0.5 and level 4 gives 1.
        /// </summary>
        float[] rimVisibilityOnLevel = {0.5f, 0.6f, 0.7f, 1f};

        public override void Initialize(string[] commands, Skill skillParent)
        {
            base.Initialize(commands, skillParent);

            slowFactorStr = GetScriptableVal(0);
            dmgStr = GetScriptableVal(1);

            attackBonusStr = GetScriptableVal(2);

            // The boost's val is set on each activation; its 5 second duration is extended by
            // customUptime.
            elixir = new EntityBoost(1f, true, BoostType.Attack, 5f, hero, skillParent, "WoAElixir");

            hero.onDeath += id => { TrueRemoveElixir(); };
        }

        public override void PostInitialize()
        {
            // Adding 1 turns the customization into a damage multiplier that leaves damage
            // unchanged at 0.
            customDmg = CustomizationValue(0) + 1f;
            customUptime = CustomizationValue(1);
            customHeal = CustomizationValue(2);

            // The boost, the aura's lifetime and the rim timer all read activeTime, so the extra
            // uptime lengthens all three.
            elixir.activeTime += customUptime;
        }

        public override bool Activate()
        {
            elixir.val = CalcStr(attackBonusStr);
            hero.Controller.HandleEntityBoost(elixir);

            // customHeal is a fraction of max life: 0.1 on a 1000 max life heals 100.
            if (customHeal != 0) hero.Controller.HandleSupport((customHeal*hero.MaxLife), hero, skillParent);

            // At level 4 the effect at index 1 is used; below that, the one at index 0.
            Transform aura = EffectManager.CreateFxEffect(
                skillParent.FXEffects[skillParent.Level == 4 ? 1 : 0],
                                            EffectManager.instance.trans,
                                            hero.Position, Quaternion.identity);

            // An existing component on the effect is reused if present; otherwise one is added.
            PositionFollow pos = aura.GetComponent<PositionFollow>();
            if (pos == null) pos = aura.gameObject.AddComponent<PositionFollow>();
            pos.target = hero.Trans;

            lastAuraADestroy = aura.GetComponent<Autodestroy>();
            if (lastAuraADestroy == null)  lastAuraADestroy = aura.gameObject.AddComponent<Autodestroy>();
            lastAuraADestroy.liveTime = elixir.activeTime;

            // sharedMaterial is the material shared by every renderer that uses it, so the rim
            // change shows on all of them.
            hero.MainRenderer.sharedMaterial.SetFloat("_Rim", -0.4f);
            hero.MainRenderer.sharedMaterial.SetFloat("_RimMove", 1f);
            hero.MainRenderer.sharedMaterial.SetColor("_RimColor", new Color(0, 0.86f, 1f, rimVisibilityOnLevel[skillParent.Level-1]));

            // The rim is hidden when the elixir duration ends, matching the aura's liveTime.
            skillParent.RunFunAfterTime(HideRim, elixir.activeTime);

            SkillAudioEventCode code = skillParent.Level == 4 ? SkillAudioEventCode.WayOfAlchemyEnhanced : SkillAudioEventCode.WayOfAlchemy;
            AudioEvent soundEvent = skillParent.GetAudioEvent(code);
            AudioManager.instance.PlaySpecialEvent(hero, soundEvent, hero.Position, float.PositiveInfinity);

            return true;
        }

        void HideRim()
        {
            hero.MainRenderer.sharedMaterial.SetColor("_RimColor", Color.clear);
            hero.MainRenderer.sharedMaterial.SetFloat("_RimMove", 0f);
        }

        public bool HasElixir()
        {
            // The elixir counts as present while at least one boost stack with its name is in
            // DamageBoosts.
            return GetStackCount(elixir.name, hero.DamageBoosts) > 0;
        }

        public void TryRemoveElixir()
        {
            // At level 4 and above, a consuming skill leaves the elixir in place; only death
            // removes it early.
            if (skillParent.Level > 3) return;

            TrueRemoveElixir();
        }

        private void TrueRemoveElixir()
        {
            hero.Controller.HandleRemoveEntityBoost(elixir);
            // The aura is released only if it has not already gone back to the pool by its own
            // timer.
            if (lastAuraADestroy != null && !lastAuraADestroy.IsInPool) lastAuraADestroy.Release();

            lastAuraADestroy = null;

            HideRim();
        }

        public float CalcSlowFactor()
        {
            return CalcStr(slowFactorStr);
        }

        public float CalcDmg()
        {
            // The scripted damage is multiplied by the customization factor; callers apply AP
            // scaling themselves.
            return CalcStr(dmgStr)*customDmg;
        }

    }
}
