/*
 * Detonates Breach stacks left by TheBreach. A bullet that hits a targetable enemy non-building
 * with at least one stack deals the cast-time damage times the stack count, plays a hit effect and
 * consumes the stacks. A target that is a mover is then slowed more for each stack. Targets
 * without stacks take nothing.
 */
using UnityEngine;
using Assets._Common;
using Assets._Controllable;
using Assets._Controllable.BasicEntity;
using Assets._Controllable._EntityPreferences;
using Assets._Effects.Skills.ScriptableSkills;

namespace ScriptableSkills
{
    public class TheFissure : ScriptableSkill, IMakesDamage
    {
        private enum UsedFX
        {
            HIT_FX
        }
        
        string dmgStr;
        float dmg;

        private EntityBoost slow;

        // CUSTOMIZATION VARIABLES
        private float customDmgScale = 0f;
        private float customSlow = 0f;
        private float customSlowUptime = 0f;

        #region IMakesDamage implementation

        float IMakesDamage.Damage
        {
            get
            {
                return CalcFullDmg();
            }
        }

        #endregion
        
        public TheFissure() { }
        
        public override void Initialize(string[] commands, Skill skillParent)
        {
            base.Initialize(commands, skillParent);
            dmgStr = GetScriptableVal(0);

            // The value is set on every hit from that hit's stack count. The duration is 3 seconds
            // plus the uptime customization, added in PostInitialize.
            slow = new EntityBoost(0f, false, BoostType.MSpeed, 3, hero, skillParent, string.Empty);
        }

        public override void PostInitialize()
        {
            base.PostInitialize();
            // DATABASE
            customDmgScale = CustomizationValue(0) + 1;
            customSlow = CustomizationValue(1);
            customSlowUptime = CustomizationValue(2);

            // ADJUST BOOSTERS
            slow.activeTime = slow.activeTime + customSlowUptime;
        }

        /// <summary>
        /// Damage is snapshotted at cast time and used by every bullet hit of this activation.
        /// </summary>
        public override bool Activate ()
        {
            dmg = CalcFullDmg();
            return true;
        }

        public override void OnBulletHit (IEntityControllable target)
        {
            base.OnBulletHit(target);
            
            if (target.IsTargetable == false || target.EntityTeam == hero.EntityTeam || target.IsBuilding)
            {
                return;
            }

            int breaches = TheBreach.GetBreachesCount(hero, target);
            if (breaches == 0)
            {
                return;
            }

            // For example, 80 damage on a target with 3 stacks deals 240.
            target.Controller.HandleHit(dmg * breaches, hero, skillParent);

            Transform hitFx = EffectManager.CreateFxEffect<Transform>(skillParent.FXEffects[(int) UsedFX.HIT_FX], EffectManager.instance.trans, target.Position, target.Rotation);
            // Stacks are removed after they are counted. The slow below uses the saved count, not
            // the target's current stacks.
            TheBreach.RemoveBreachStacks(hero, target);
            
            if (target.IsMover == false)
            {
                return;
            }

            // For example, 2 stacks with no customization give 0.1 + 0.4 = 0.5, so a base move
            // speed of 350 gets a boost value of −175. The shared slow boost is overwritten on
            // each hit.
            float bonusSlow = 0.1f + 0.2f * breaches + customSlow;
            IMoverControllable mover = (IMoverControllable)target;
            slow.val = -bonusSlow * mover.MoveSpeedBaseValue;
            mover.Controller.HandleEntityBoost(slow);
        }
        

        float CalcFullDmg()
        {
            return ScaleToAP(CalcStr(dmgStr)) * customDmgScale;
        }
    }
}
