/*
 * Gives the hero a ten-second stealth window that ends in one empowered auto-attack. Activate
 * applies the hiding and speed boosts, spawns the effects and sets expectedNewAttackTime ten
 * seconds ahead. The hero's auto-attack events, subscribed in Initialize, drive the rest: attack
 * start plays the fade-out, break resets the animation state, and release deals damage, silences
 * the target and briefly snares the hero. Every handler returns early once Time.time passes
 * expectedNewAttackTime, and StopHidingEffects sets that field to 0, so only one attack per
 * activation is empowered. Initialize must run before PostInitialize, which adjusts the speed
 * boost that Initialize creates.
 */
using UnityEngine;
using Assets._Common;
using Assets._Controllable;
using Assets._Controllable.BasicEntity;
using Assets._Controllable._EntityPreferences;
using Assets._Effects.Skills.ScriptableSkills;
using Assets._Manager;

namespace ScriptableSkills
{
    public class Garotte : ScriptableSkill, IMakesDamage
    {
        /// <summary>
        /// The order matches indices into skillParent.FXEffects: Activate uses 0 and 1, the hit
        /// effect uses 3, and FadeOut reaches index 2 through the cast.
        /// </summary>
        private enum UsedFX
        {
            FadeIn,
            Run,
            FadeOut,
            Hit,
        }
        
        private string damageStr;
        private string silenceTimeStr;
        private EntityBoost hidingBoost;
        private EntityBoost speedBoost;
        private EntityBoost shortRoot;
        /// <summary>
        /// Marks the end of the attack window in Time.time seconds; a value of 0 makes every later
        /// `Time.time &gt; expectedNewAttackTime` check return early.
        /// </summary>
        private float expectedNewAttackTime;
        private Transform fx;
        private Autodestroy fxAutoDestroy;
        /// <summary>
        /// Set on the first FadeOut of an activation so that the timer, the attack start and
        /// PlayOnBasicSkillUse together spawn the fade-out effect only once.
        /// </summary>
        private bool wasFadeOut;

        // CUSTOMIZATION VARIABLES
        private float customDmgScale = 0f;
        /// <summary>
        /// These fields stay 0 until PostInitialize runs, so damage computed before then would be
        /// multiplied by a customDmgScale of 0.
        /// </summary>
        private float customMspd = 0f;
        private float customSilence = 0f;

        #region IMakesDamage implementation
        float IMakesDamage.Damage {
            get {
                return CalcFullDmg();
            }
        }
        #endregion
        
        public Garotte() { }
        
        /// <summary>
        /// The three boosts are built once here and reused on every activation. The event
        /// subscriptions cast hero.LocalEntity to Hero, so this skill requires the hero's local
        /// entity to be a Hero.
        /// </summary>
        public override void Initialize(string[] commands, Skill skillParent)
        {
            base.Initialize(commands, skillParent);
            
            damageStr = GetScriptableVal(SkillDescriptionStatisticType.Damage);
            silenceTimeStr = GetScriptableVal(SkillDescriptionStatisticType.Silence);
            
            // The hiding and speed boosts last 10 seconds, the same span as the attack window that
            // Activate opens; the snare lasts 1 second.
            hidingBoost = new EntityBoost(-1, true, BoostType.ChanceToBeSeen, 10, hero, skillParent, string.Empty);
            speedBoost = new EntityBoost(1, true, BoostType.MSpeed, 10, hero, skillParent, string.Empty);
            shortRoot = new EntityBoost(1, true, BoostType.Snare, 1f, hero, skillParent, string.Empty);

            ((Hero)hero.LocalEntity).OnAutoAttackStart += OnAutoAttackStart;
            ((Hero)hero.LocalEntity).OnAutoAttackRelease += OnAutoAttackRelease;
            ((Hero)hero.LocalEntity).OnAutoAttackBreak += OnOnAutoAttackBreak;
        }

        public override void PostInitialize()
        {
            // The damage customization is stored plus one, so 0 leaves the multiplier at 1 and 0.2
            // gives 1.2. customMspd is added to speedBoost.val once here, making the bonus 1 +
            // customMspd for every later activation.
            base.PostInitialize();
            // DATABASE
            customDmgScale = CustomizationValue(0) + 1;
            customMspd = CustomizationValue(1);
            customSilence = CustomizationValue(2);

            // ADJUST BOOSTERS
            speedBoost.val = speedBoost.val + customMspd;
        }

        public override bool Activate ()
        {
            hero.Controller.HandleEntityBoost(hidingBoost);
            hero.Controller.HandleEntityBoost(speedBoost);
            expectedNewAttackTime = Time.time + 10;

            EffectManager.CreateFxEffect<Transform>(skillParent.FXEffects[0], EffectManager.instance.trans, hero.Position, hero.Trans.rotation);
            // Only players on the local hero's team, and spectators, get the running effect
            // parented to the hero. Its lifetime and the scheduled FadeOut both equal the hiding
            // duration. On other clients fx stays null.
            if (PlayerManager.instance.LocalHeroTeam == hero.EntityTeam 
                || NetworkManager.instance.Spectator
                ) {
                fx = EffectManager.CreateFxEffect<Transform>(skillParent.FXEffects[1], hero.Trans, hero.Position, hero.Trans.rotation);
                fxAutoDestroy = fx.GetComponent<Autodestroy>() ?? fx.gameObject.AddComponent<Autodestroy>() ;
                fxAutoDestroy.liveTime = hidingBoost.activeTime;
                
                skillParent.RunFunAfterTime(FadeOut, hidingBoost.activeTime);
            }
            // Reset on each cast so the scheduled fade-out, or an earlier one triggered by an
            // attack, can play again for this activation.
            wasFadeOut = false;
            
            return true;
        }

        /// <summary>
        /// Ends hiding early. Because StopHidingEffects zeroes the window, any auto-attack after
        /// this no longer deals Garotte damage.
        /// </summary>
        public void PlayOnBasicSkillUse ()
        {
            StopHidingEffects();
            FadeOut();
        }

        /// <summary>
        /// Only plays the animation and the fade-out at swing start; damage waits for
        /// OnAutoAttackRelease.
        /// </summary>
        public void OnAutoAttackStart(IAttackerControllable attacker, IEntityControllable target)
        {
            if (Time.time > expectedNewAttackTime)
            {
                return;
            }

            hero.SetTemporaryAnimationState(0x61A80, 1f, 1.0f);
            FadeOut();
        }
        
        /// <summary>
        /// Passes 0f as the last animation argument where OnAutoAttackStart passes 1f, and leaves
        /// the window open so a new swing can still land the empowered hit.
        /// </summary>
        private void OnOnAutoAttackBreak(IAttackerControllable attacker, IEntityControllable target)
        {
            if (Time.time > expectedNewAttackTime)
            {
                return;
            }
            
            hero.SetTemporaryAnimationState(0x61A80, 1f, 0f);
        }

        /// <summary>
        /// StopHidingEffects runs first and closes the window, so this handler applies its effects
        /// once per activation. The silence lasts the description value plus customSilence; for
        /// example 1.5 + 0.5 gives 2 seconds. A new silence boost is built on each hit because its
        /// duration depends on those values.
        /// </summary>
        public void OnAutoAttackRelease(IAttackerControllable attacker, IEntityControllable target)
        {
            if (Time.time > expectedNewAttackTime) {
                return;
            }
            StopHidingEffects();
            AudioEvent audioEvent = skillParent.GetAudioEvent(SkillAudioEventCode.AutoAttackHit);
            AudioManager.instance.PlaySpecialEvent(hero, audioEvent, target.Position);

            float damage = CalcFullDmg();

            target.Controller.HandleHit(damage, hero, skillParent);
            
            float silenceTime = CalcStr(silenceTimeStr) + customSilence;
            EntityBoost silenceBoost = new EntityBoost(1, false, BoostType.Silenced, silenceTime, hero, skillParent, string.Empty);
            target.Controller.HandleEntityBoost(silenceBoost);

            hero.Controller.HandleEntityBoost(shortRoot);

            EffectManager.CreateFxEffect<Transform>(skillParent.FXEffects[3], EffectManager.instance.trans, target.Position, hero.Trans.rotation);
        }
        
        /// <summary>
        /// Does nothing outside the window, so the boosts are removed at most once per activation.
        /// The effect is released through its Autodestroy when one is present, otherwise its
        /// GameObject is destroyed. Both fields are then cleared.
        /// </summary>
        private void StopHidingEffects ()
        {
            if (Time.time > expectedNewAttackTime) {
                return;
            }
                        
            expectedNewAttackTime = 0;
            hero.Controller.HandleRemoveEntityBoost(hidingBoost);
            hero.Controller.HandleRemoveEntityBoost(speedBoost);

            if (fx && fxAutoDestroy) {
                fxAutoDestroy.Release();
            } else if (fx && fx.gameObject) {
                GameObject.Destroy(fx.gameObject);
            }

            fx = null;
            fxAutoDestroy = null;
        }

        public float CalcDamageFromStr()
        {
            return CalcStr(damageStr);
        }

        private void FadeOut ()
        {
            if (wasFadeOut) {
                return;
            }
            
            wasFadeOut = true;
            EffectManager.CreateFxEffect<Transform>(skillParent.FXEffects[(int) UsedFX.FadeOut], EffectManager.instance.trans, hero.Position, hero.Trans.rotation);  
        }

        /// <summary>
        /// Also backs IMakesDamage.Damage. For example, if ScaleToAP returns 140 and the damage
        /// customization is 0.1, the result is 140 × 1.1 = 154.
        /// </summary>
        private float CalcFullDmg()
        {
            return ScaleToAP(CalcDamageFromStr()) * customDmgScale;
        }
    }
}
