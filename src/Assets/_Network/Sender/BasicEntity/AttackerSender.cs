/*
 * Wraps a local Attacker so reads pass straight through while selected changes also go to the
 * network. The AttackTarget, AttackMode and LastCastedSkill setters skip equal values; otherwise
 * each calls OnPropertyChanged reliably before applying the value to the wrapped attacker. Casting
 * a skill sends an action hashtable before running the skill locally. GetAllProperties adds the
 * attacker's target and mode to the base class's full property snapshot.
 */
using System;
using System.Collections.Generic;

using Assets._Controllable.BasicEntity;
using Assets._Controllable._EntityPreferences;
using Assets._Controller.Dispatcher;
using Assets._Controllable.Manager.Events;
using Assets._Controllable.Manager.EventsData;
using Assets._Controller;
using Assets._Controllable.Base.Items;
using Assets._Network.Codes;
using ExitGames.Client.Photon;

using UnityEngine;

namespace Assets._Network.Sender.BasicEntity
{
	public abstract class AttackerSender : EntitySender, IAttackerControllable
	{
        /// <summary>
        /// Same object given to the base constructor, kept here with its Attacker type so attack
        /// members can be forwarded.
        /// </summary>
        protected Attacker attacker;

	    protected AttackerSender(Attacker entity)
            : base(entity, 0.3f)
	    {
	        attacker = entity;
	    }

	    /// <summary>
	    /// The target ID is written only when a target exists, so a snapshot with no target simply
	    /// lacks that key.
	    /// </summary>
	    public override void GetAllProperties(Hashtable toSendHashtable)
	    {
            base.GetAllProperties(toSendHashtable);
            if (attacker.AttackTarget != null)
                toSendHashtable[EntityProperty.AttackTarget] = attacker.AttackTarget.Id;
            toSendHashtable[EntityProperty.AttackMode] = attacker.AttackMode;
	    }
        #region Implementation of IAttackerControllable

        public IEntityControllable AttackTarget
        {
            get { return attacker.AttackTarget; }
            // On a real change the target ID (-1 for null) goes out first, then a freshly drawn
            // seed; the local generator is rebuilt from that same seed, so the value sent always
            // matches the local one. The assignment at the end also runs when the value is
            // unchanged, sending nothing.
            set
            {
                if (attacker.AttackTarget != value)
                {
                    OnPropertyChanged(EntityProperty.AttackTarget, value != null ? value.Id : -1, reliable: true);
                    // Unity's integer Range excludes its maximum, so the seed lies between
                    // Int32.MinValue and Int32.MaxValue - 1.
                    int seed = UnityEngine.Random.Range(Int32.MinValue, Int32.MaxValue);
                    LocalEntity.RandomGenerator = new System.Random(seed);
                    OnPropertyChanged(EntityProperty.Seed, seed, reliable: true);
                }

                attacker.AttackTarget = value;
            }
        }

        public bool HasAttackTarget { get { return attacker.HasAttackTarget; } }

        public AttackMode AttackMode
        {
            get { return attacker.AttackMode; }
            set
            {
                // Equal values return early, so repeating the current mode sends nothing.
                if (attacker.AttackMode == value)
                    return;
                OnPropertyChanged(EntityProperty.AttackMode, value, reliable: true);

                attacker.AttackMode = value;
            }
        }

        public bool IsAutoTargetEnabled { get { return attacker.IsAutoTargetEnabled;}
            // Only the local attacker changes; no property change is sent.
            set { attacker.IsAutoTargetEnabled = value; }
        }

        public float AttackSpeed { get { return attacker.AttackSpeed; } }

        public float AttackSpeedBoostValue { get { return attacker.AttackSpeedBoostValue; } }

        public float AttackSpeedBase { get { return attacker.AttackSpeedBase; } }

        public float AttackInterval { get { return attacker.AttackInterval; } }


        public float AttackRange { get { return attacker.AttackRange; } }

        public float Damage { get { return attacker.Damage; } }

        public float DamageBoostValue { get { return attacker.DamageBoostValue; } }

        public float DamageBase { get { return attacker.DamageBase; } }

        public List<EntityBoost> DamageBoosts { get { return attacker.DamageBoosts; } }

        public float Distortion { get { return attacker.Distortion; } }

        public float Expertise { get { return attacker.Expertise; } }

        public float Vampirism { get { return attacker.Vampirism; } }

        public bool IsStunned { get { return attacker.IsStunned; } }
        public bool IsBlind { get { return attacker.IsBlind; } }
        public bool IsConfused { get { return attacker.IsConfused; } }
        public bool IsDisarmed { get { return attacker.IsDisarmed; } }

        public bool IsWorldBaned { get { return attacker.IsWorldBaned; } }

        public bool IsSilenced { get { return attacker.IsSilenced; } }

        public bool IsCastingBlockedByBoostsOrDeath
        {
            get { return attacker.IsCastingBlockedByBoostsOrDeath; }
        }

        public float CooldownReduction
        {
            get { return attacker.CooldownReduction; }
        }

        public BulletEffect SimpleAttackBullet
        {
            get { return attacker.SimpleAttackBullet; }
            // Set locally only, with no network notification.
            set { attacker.SimpleAttackBullet = value; }
        }

        public float LastAttackTime { get { return attacker.LastAttackTime; } }
        public bool HasInAttackRange(IEntityControllable target, float margin = 0)
        {
            return attacker.HasInAttackRange(target, margin);
        }

        /// <summary>
        /// The action carries the CastSkill type, the skill's ID and whatever SetSkillData adds
        /// from param; it is sent before the local attacker runs the skill.
        /// </summary>
        public void UseSkill(Skill skill, SkillParams param)
        {
            var hashtable = new Hashtable();
            hashtable[ActionProperty.ActionType] = EntityAction.CastSkill;
            hashtable[ActionProperty.SkillId] = skill.MyId;
            SetSkillData(param, hashtable);
            SendAction(hashtable);
            attacker.UseSkill(skill, param);
        }

        public int FindSkillId(Skill skill)
        {
            return attacker.FindSkillId(skill);
        }

        public Skill GetSkill(int skillId)
        {
            return attacker.GetSkill(skillId);
        }

        public Skill LastCastedSkill
        {
            get { return attacker.LastCastedSkill; }
            set
            {
                if (attacker.LastCastedSkill == value)
                    return;
                // A null skill is sent as ID -1.
                OnPropertyChanged(EntityProperty.LastCastedSkillId, value != null ? value.MyId : -1, reliable: true);

                attacker.LastCastedSkill = value;
            }
        }

        public AttackPowerType PowerType { get { return attacker.PowerType; } }

        public WeaponType WeaponType { get { return attacker.WeaponType; } }

        #endregion
	}
}
