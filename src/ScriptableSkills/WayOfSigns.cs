/*
 * A channeled trap. Activate raises onUsed and starts the local channel HUD, and the spawned
 * bullet is held for CastTime while SetTrap is scheduled 0.1 seconds before the cast ends. SetTrap
 * places an area trigger at the hero's feet as long as the bullet still exists and has not
 * exploded. The trigger slows the enemy movers it reports, and at level 4 it also silences them
 * and slows their attacks. If the Way of Alchemy skill at index 2 holds an elixir, its damage is
 * captured, the elixir is consumed, and the trigger also hits victims. Level and elixir together
 * choose the effects and sound; OnBulletExplode stops the channel HUD.
 */
using System;
using System.Linq;
using Assets._Common;
using Assets._Controllable;
using Assets._Controllable.BasicEntity;
using Assets._Controllable._EntityPreferences;
using Assets.game;
using UnityEngine;

namespace ScriptableSkills
{
    public class WayOfSigns : ScriptableSkill
    {
        /// <summary>
        /// Values are indices into skillParent.FXEffects: the Yrden pair is used below level 4, the
        /// Helitrop pair at level 4.
        /// </summary>
        private enum UsedFx
        {
            YrdenBase,
            YrdenElixir,
            HelitropBase,
            HelitropElixir,
            StartExplosion,
            EndExplosion
        }

        public event Action<WayOfSigns> onUsed;
        public event Action<WayOfSigns> onPutOnGround;

        private string lifeTimeStr;
        private string slowFactorStr;

        /// <summary>
        /// The slow boosts start at 0 and get their val per victim in OnTrigger; all three last 0.6
        /// seconds.
        /// </summary>
        private EntityBoost slow;
        private EntityBoost slowAttack;
        private EntityBoost silence;

        //RUNTIME
        private float elixirDmg;
        private float slowFactor;

        float customDmg;
        float customUptime;
        private float customCastTime;

        private Vector3 trapPos;

        public override void Initialize(string[] commands, Skill skillParent)
        {
            base.Initialize(commands, skillParent);

            lifeTimeStr = GetScriptableVal(SkillDescriptionStatisticType.LifeTime);
            slowFactorStr = GetScriptableVal(SkillDescriptionStatisticType.Slow);

            slow = new EntityBoost(0f, false, BoostType.MSpeed, 0.6f, hero, skillParent);
            slowAttack = new EntityBoost(0f, false, BoostType.ASpeed, 0.6f, hero, skillParent);
            silence = new EntityBoost(1, false, BoostType.Silenced, 0.6f, hero, skillParent);

        }

        public override void PostInitialize()
        {
            // Adding 1 makes this a multiplier on the elixir damage.
            customDmg = CustomizationValue(0) + 1f;
            // Added to the trap lifetime at every level.
            customUptime = CustomizationValue(1);
            customCastTime = CustomizationValue(2);

            // The cast time is floored at 0.1: a base of 0.5 with a customization of -0.6 gives
            // 0.1.
            skillParent.CastTime = Mathf.Max(skillParent.CastTime + customCastTime, 0.1f);
            
        }

        public override bool Activate()
        {
            if (onUsed != null) onUsed(this);


            // Only the local hero's HUD shows the channel bar.
            if (SkillHeroIsLocal)
                GUIManager.instance.GameLayout.ChannelingHUDItem.StartChanneling(skillParent.CastTime, skillParent, 0f);

            return true;
        }

        public override void OnBulletSpawn(BulletEffect bullet)
        {
            base.OnBulletSpawn(bullet);
            // The bullet is held for the full cast time, while the trap is placed slightly
            // earlier.
            bullet.sendWaitTime = (skillParent.CastTime);

            // The slow factor is captured here so OnTrigger uses the value from this cast.
            slowFactor = CalcStr(slowFactorStr);

            // A cast time below 0.2 places the trap at once; otherwise it comes 0.1 seconds before
            // the end, so a 1.0 cast places it at 0.9.
            if (skillParent.CastTime - 0.1f < 0.1f) SetTrap();
            else
                skillParent.RunFunAfterTime(SetTrap, skillParent.CastTime - 0.1f);
        }

        private void SetTrap()
        {
            // If the bullet is gone or has already exploded, no trap is placed.
            if (lastBullet == null || lastBullet.IsExploded) return;

            trapPos = HeightMap.CalcPositionWithHeight(hero.Position);

            GameObject obj = new GameObject("WayOfSigns_trigger");
            SkillTrigger trigger = obj.AddComponent<SkillTrigger>();
            // Below level 4 the lifetime comes from the script; at level 4 it is a fixed 4
            // seconds. customUptime is then added, so 4 plus 1 gives 5.
            float lifeTime = ((skillParent.Level < 4 ? CalcStr(lifeTimeStr) : 4f) + customUptime);

            trigger.Initialize(SkillTriggerType.Area,
                               new[] {hero.QuadTreePosition},
                               0.5f,
                               skillParent.ExplosionRange,
                               lifeTime);

            trigger.onEntityTrigger += OnTrigger;

            // This reads the elixir state before TryRemoveElixir, so the enhanced sound and effect
            // still apply on the cast that consumes it.
            bool hasElixir = GetScriptableSkill<WayOfAlchemy>(2).HasElixir();

            if (hasElixir)
            {
                // The elixir damage goes through both AP scaling and this skill's damage
                // multiplier.
                elixirDmg = ScaleToAP(this.GetScriptableSkill<WayOfAlchemy>(2).CalcDmg())*customDmg;
                GetScriptableSkill<WayOfAlchemy>(2).TryRemoveElixir();
            }
            else
            {
                elixirDmg = 0f;
            }

            if (onPutOnGround != null) onPutOnGround(this);

            

            SkillAudioEventCode code = SkillAudioEventCode.WayOfSign1;

            // Level 4 picks a Sign2 sound and lower levels a Sign1 sound, each swapped for its
            // enhanced form when an elixir was present.
            if (skillParent.Level == 4)
                code = hasElixir?SkillAudioEventCode.WayOfSign2Enhanced:SkillAudioEventCode.WayOfSign2;
            else
                if (hasElixir) code = SkillAudioEventCode.WayOfSign1Enhanced;


            AudioEvent soundEvent = skillParent.GetAudioEvent(code);
            // The sound is tied to the trap position and lasts the trap's lifetime.
            AudioManager.instance.PlaySpecialEvent(hero, soundEvent, trapPos, lifeTime);



            EffectManager.CreateFxEffect(skillParent.FXEffects[(int) UsedFx.StartExplosion],
                                         EffectManager.instance.trans, trapPos, Quaternion.identity);

            // The end explosion plays 0.1 seconds before the trigger's lifetime runs out.
            skillParent.RunFunAfterTime(TrapExplosion, lifeTime - 0.1f);

            // The sign effect is picked by level and by whether elixir damage was captured, and it
            // lasts the trap's lifetime.
            if (skillParent.Level < 4)
                CreateSignFX(skillParent.FXEffects[elixirDmg > 0 ? (int) UsedFx.YrdenElixir : (int) UsedFx.YrdenBase],
                             lifeTime);
            else
                CreateSignFX(skillParent.FXEffects[elixirDmg > 0 ? (int) UsedFx.HelitropElixir : (int) UsedFx.HelitropBase],
                             lifeTime);


        }

        public override void OnBulletExplode(Vector3 pos)
        {
            base.OnBulletExplode(pos);
            // The channel bar is closed when the held bullet finally explodes.
            if (SkillHeroIsLocal) GUIManager.instance.GameLayout.ChannelingHUDItem.StopChanneling();
        }


        private void TrapExplosion()
        {
            EffectManager.CreateFxEffect(skillParent.FXEffects[(int) UsedFx.EndExplosion],
                                         EffectManager.instance.trans, trapPos, Quaternion.identity);
        }

        private void CreateSignFX(Transform prefab, float lifeTime)
        {
            Transform fx = EffectManager.CreateFxEffect(prefab, EffectManager.instance.trans, trapPos,
                                                        Quaternion.identity);

            // An existing Autodestroy component is reused or one is added, and either way its
            // liveTime is set to the trap's lifetime.
            Autodestroy ad = fx.GetComponent<Autodestroy>();

            if (ad == null) ad = fx.gameObject.AddComponent<Autodestroy>();

            ad.liveTime = lifeTime;
        }

        private void OnTrigger(Entity victim, SkillTrigger arg2)
        {
            // Non-movers are skipped, which is what makes the Mover casts below valid.
            if (!victim.IsTargetable || victim.EntityTeam == hero.EntityTeam || !victim.IsMover) return;

            // A victim with base speed 300 and slowFactor 0.4 gets -120.
            slow.val = -((Mover) victim).MoveSpeedBaseValue*slowFactor;
            victim.Controller.HandleEntityBoost(slow);

            if (skillParent.Level == 4)
            {
                victim.Controller.HandleEntityBoost(silence);
                // The attack slow at level 4 is half the base attack speed, so a base of 1.2 gives
                // -0.6.
                slowAttack.val = -((Mover) victim).AttackSpeedBase*0.5f;

                victim.Controller.HandleEntityBoost(slowAttack);
            }

            // Damage is applied only when an elixir was consumed when the trap was set.
            if (elixirDmg > 0)
            {
                victim.Controller.HandleHit(elixirDmg, hero, skillParent, false);
            }
        }
    }
}
