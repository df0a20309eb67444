/*
 * Base behaviour for entities that auto-attack and cast skills. Attack speed, damage, range and
 * status effects live in preference objects, and incoming boosts are routed into them. A coroutine
 * fires the stored bullet at AttackTarget once per AttackInterval, raising start, release and
 * break events along the way. State changes drive both the attack events and the animation speed.
 * The UseSkill overloads pick a targeting form, activate the skill and switch State to Cast, which
 * stops the auto-attack loop because it only runs while State is Attack.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets._Client;
using Assets._Common;
using Assets._Controllable._EntityPreferences;
using Assets._Controller;
using Assets._Controller.Dispatcher;
using Assets._Debug;
using UnityEngine;
using Assets._Common.TriggerDetector;

namespace Assets._Controllable.BasicEntity
{
	
	public abstract class Attacker : Entity, IAttackerControllable
    {
        /// <summary>
        /// Upper bound in seconds for the wind-up window used by AttackPreparationTime. The
        /// hit-finish wait in the coroutine applies the same one-second cap as a literal.
        /// </summary>
        public const float baseAttackAnimTime = 1f;

        public event NewAttackTargetEvent onAttackTargetChanged;

        /// <summary>
        /// Each stat preference keeps a base value plus a list of boosts. FullValue is what the
        /// getters below read.
        /// </summary>
        protected ASpeedPreference attackSpeed;
        protected SimplePreference attackDmg;
        protected SimplePreference expertise;
        protected SimplePreference distortion;
        protected DownLimitPreference attackRange;
        /// <summary>
        /// Stun, blindness, confusion and disarm count as active whenever their FullValue is above
        /// zero. They start at zero and only change through boosts.
        /// </summary>
        private SimplePreference stunPref;

        protected SimplePreference vampirism;

        private SimplePreference blindness;
        private SimplePreference confusion;
        private SimplePreference disarm;
        protected SimplePreference cooldownReduction;
        private BulletEffect simpleAttackBullet;

        public event Action<IAttackerControllable, EntityState> onAttackStart;
        public event Action<IAttackerControllable> onAttackFired;
        public event Action<IAttackerControllable, EntityState> onAttackStopped;
        public event OnAutoAttack OnAutoAttackStart;
        public event OnAutoAttack OnAutoAttackRelease;
        public event OnAutoAttack OnAutoAttackBreak;
        public event Action<IEntityControllable> onTargetChange;
        public event Action<IEntityControllable> onStunned;
        public event Action<IEntityControllable> onStunEnded;

        protected IEntityControllable entityTarget;
        private float lastAttackTime;

        public float attackPreparingFracTime; // not more then 50% (because animation should lasts less than attack interval)

        /// <summary>
        /// Most recent auto-attack bullet. Its hit relay clears this field only if no newer shot
        /// has replaced it.
        /// </summary>
        protected BulletEffect lastSimpleBullet;

        protected AttackerVisual attackerVisual;


        /// <summary>
        /// Null-checked raise of onAttackTargetChanged, for subclasses that cannot invoke the event
        /// directly.
        /// </summary>
        protected void FireNewAttackTargetEvent(IAttackerControllable attacker, IEntityControllable target)
        {
            if (onAttackTargetChanged != null)
                onAttackTargetChanged(attacker, target);
        }

        /// <summary>
        /// initValues must be an AttackerInitValues, or the cast throws. Status and secondary stats
        /// start at zero, so only boosts and statistic changes raise them.
        /// </summary>
        public override void Initialize(IEntityController controller, EntityInitValues initValues, Team team, int entityId = 0)
        {
            base.Initialize(controller, initValues, team, entityId);

            AttackerInitValues av = (AttackerInitValues)initValues;
            powerType = av.powerType;
            attackSpeed = new ASpeedPreference(av.attackSpeed);
            attackDmg = new SimplePreference(av.damage);
            attackRange = new DownLimitPreference(av.attackRange);

            vampirism = new SimplePreference(0);

            stunPref = new SimplePreference(0);

            blindness = new SimplePreference(0);
            confusion = new SimplePreference(0);
            disarm = new SimplePreference(0);

            expertise = new SimplePreference(0);
            distortion = new SimplePreference(0);
            cooldownReduction = new CooldownReducePreference(0);

            shootOffset = av.shootOffset;

            IsAutoTargetEnabled = true;

            // Hooks the base state-change event so transitions into or out of Attack become
            // onAttackStart and onAttackStopped.
            onStateChanged += Attacker_onStateChanged;
            // The observer reports FullValue changes of the stun preference, which the handler
            // below turns into stun start and end events.
            new StatObserver(this, stunPref).onFullValueChanged += stunPref_onFullValueChanged;
        }

        /// <summary>
        /// Fires only on edges: onStunned when the value rises from exactly 0, and onStunEnded when
        /// it drops back to exactly 0. A stack going from 1 to 2 stuns raises nothing.
        /// </summary>
        void stunPref_onFullValueChanged(SimplePreference preference, float fullValueBefore, float fullValueNow)
        {
            if (fullValueBefore == 0 && fullValueNow > 0)
            {
                if (onStunned != null)
                    onStunned(this); // 0 = > x
            }
            else if (fullValueBefore > 0 && fullValueNow == 0)
            {
                if (onStunEnded != null)
                    onStunEnded(this);
            }
        }


        public void OnEnable()
        {
            // The attack loop is started here only when the debug attack option is set at the time
            // the component is enabled.
            if ( DebugManager.options[DebugOption.attack] )
                StartCoroutine( UseAttackCoroutine() );
        }

        /// <summary>
        /// Both checks are independent, so a change from Attack to Attack cannot occur here; the
        /// State setter returns early on equal values.
        /// </summary>
        private void Attacker_onStateChanged(EntityState before, EntityState after, IEntityControllable entity)
        {
            if (after == EntityState.Attack)
            {
                if (onAttackStart != null)
                    onAttackStart(this, before);
            }
            if (before == EntityState.Attack)
            {
                if (onAttackStopped != null)
                    onAttackStopped(this, after);
            }
        }

        protected override void InitVisuals(EntityInitValues initValues)
        {
            entityVisual = this.AddComponentIfMissing<AttackerVisual>().Initialize(this, initValues);
            attackerVisual = (AttackerVisual)entityVisual;
        }

        protected override void OnTakeEntityDataPackage(EntityDataPackage pack)
        {
            base.OnTakeEntityDataPackage(pack);
            // The stored bullet is the projectile the attack coroutine shoots. A package without
            // one leads to the error log at firing time.
            simpleAttackBullet = pack.bullet;
        }

        public override void UpdateRendering()
        {
            base.UpdateRendering();
        }

        /// <summary>
        /// Empty for attackers: attack timing is driven by the coroutine, not by this per-frame
        /// call.
        /// </summary>
        public override void UpdateEntity(bool updateState)
        {
        }

        /// <summary>
        /// Throws unless a subclass overrides it.
        /// </summary>
        protected virtual void UseAttack() { throw new NotSupportedException(); }

        /// <summary>
        /// Endless loop with one attack per pass. It waits frame by frame until all the gating
        /// conditions pass. It then waits out the wind-up, fires if the same target is still held,
        /// and holds the rest pose until the interval ends. Example: attack speed 0.5 gives an
        /// interval of 2 s. The hit finishes at +1 s, then Idle animation plays until +2 s.
        /// </summary>
        IEnumerator UseAttackCoroutine()
        {
            bool wasIdleAnim = false;

            while( true)
            {
                // Gate: the entity must be in Attack, free of disarm and stun, with a live target,
                // and at least AttackInterval seconds past the last attack. Casting a skill
                // updates LastAttackTime, so it also delays the next auto-attack.
                if (State != EntityState.Attack || IsDisarmed || IsStunned || AttackTarget == null || LastAttackTime + AttackInterval > Time.time || AttackTarget.State == EntityState.Dead)
                {
                    yield return null;
                    continue;
                }

                if (animationController != null)
                {
                    // Adding 0.51 mod 1 alternates the blend value between near 0 and near 0.5 (0,
                    // 0.51, 0.02, 0.53, ...), so consecutive swings use different animations.
                    animationController.AttackShuffleFloat = (animationController.AttackShuffleFloat + 0.51f) % 1.0f;
                }

                if (wasIdleAnim)
                {
                    // Restores the attack animation after the previous pass switched to Idle for
                    // the rest of its interval.
                    UpdateAnimation(EntityState.Idle, State);
                }
                wasIdleAnim = false;

                // Captured so the target can be compared after the wind-up; a switch during
                // preparation cancels the shot.
                IEntityControllable currentTarget = entityTarget;

                if (OnAutoAttackStart != null)
                    OnAutoAttackStart(this, currentTarget);


                // Marks the swing start; IsPreparingAttack, the wait loop and the next gate check
                // all measure from here.
                lastAttackTime= Time.time;

                RotateTowardsNow(AttackTarget.Position - Position);

                IsFinishingAttack = true;
                float preparationTime = AttackPreparationTime;
                // Waits out the wind-up frame by frame, leaving early if State leaves Attack or
                // the target is cleared.
                while (lastAttackTime + preparationTime > Time.time)
                {
                    if (state == EntityState.Attack && AttackTarget != null)
                        yield return null;
                    else
                        break;
                }

                // Fires only if still attacking the same target, compared by Id. Otherwise the
                // break event is raised with a null target.
                if (state == EntityState.Attack && (AttackTarget != null && currentTarget.Id == AttackTarget.Id))
                {
                    if (simpleAttackBullet == null)
                        Debug.LogError("NULL bullet for " + name);

                    RotateTowardsNow(AttackTarget.Position - Position);

                    lastSimpleBullet = EffectManager.ShotBullet(
                        SimpleAttackBullet,
                        entityTarget.Trans,
                        this,
                        Damage,
                        null);

                    // A new relay object per shot keeps the bullet paired with its owner, so the
                    // handler can unsubscribe exactly this bullet.
                    lastSimpleBullet.onHit += new SimpleBulletHitRelay { owner = this, bullet = lastSimpleBullet }.OnHit;

                    if (OnAutoAttackRelease != null)
                        OnAutoAttackRelease(this, entityTarget);


                    if (onAttackFired != null)
                        onAttackFired(this);

                    // The hit phase lasts min(1 s, AttackInterval). With speed 2, interval 0.5, it
                    // ends at lastAttackTime + 0.5 and no Idle phase follows.
                    float finishHitTime = lastAttackTime + (1.0f < AttackInterval ? 1.0f : AttackInterval);
                    float waitTime = finishHitTime - Time.time;

                    if (waitTime > 0)
                        yield return new WaitForSeconds(waitTime);

                    IsFinishingAttack = false;

                    if (State == EntityState.Attack)
                    {
                        // Switches to Idle only when time is left before the next allowed attack;
                        // wasIdleAnim makes the next pass switch back.
                        if( Time.time < lastAttackTime + AttackInterval)
                        {
                            UpdateAnimation(State, EntityState.Idle);
                            wasIdleAnim = true;
                        }
                    }
                }
                else
                {
                    if (OnAutoAttackBreak != null)
                        OnAutoAttackBreak(this, null);
                }

                // Cleared again here because the break path skips the earlier reset.
                IsFinishingAttack = false;

                yield return null;
            }
        }

        /// <summary>
        /// Forwards one bullet's hit to its owner once, then detaches itself.
        /// </summary>
        private class SimpleBulletHitRelay
        {
            public Attacker owner;
            public BulletEffect bullet;

            public void OnHit(IEntityControllable victim)
            {
                owner.OnSimpleBulletHit(victim);

                // Unsubscribing after the first hit means each shot reports at most one victim
                // through onSimpleBulletHit.
                bullet.onHit -= OnHit;
                if (owner.lastSimpleBullet == bullet)
                    owner.lastSimpleBullet = null;
            }
        }

        private void OnSimpleBulletHit(IEntityControllable victim)
        {
            if (onSimpleBulletHit != null)
                onSimpleBulletHit(victim);
        }

        /// <summary>
        /// No-op here; subclasses that can turn override it to face the target immediately.
        /// </summary>
        public virtual void RotateTowardsNow(Vector3 vector3) { }

		/// <summary>
		/// Setting the same value does nothing. Listeners and UpdateAnimation run before the field
		/// changes, so State still reads the old value inside state-change handlers.
		/// </summary>
		public override EntityState State {
			get{ return state; }
			set {
                if (state == value)
                    return;
				
				lastStateChangeTime = Time.time;
				
				FireOnEntityStateChange(state, value);
                UpdateAnimation(state, value);
				
				lastState = state;
                state = value;

            }
		}
        public event BulletHitEvent onSimpleBulletHit;

		
		/// <summary>
		/// Attack and Cast play at 1 / AttackInterval, which equals the attack speed FullValue.
		/// Speed 2 plays them twice as fast, and every other state plays at 1.
		/// </summary>
		protected override void UpdateAnimation(EntityState before, EntityState after) {
            float time = 1.0f;
            if( after == EntityState.Attack || after == EntityState.Cast)
            {
                time = 1.0f / AttackInterval;
            }

            if (animationController != null)
            {
                animationController.SetState((byte)after, time);
            }
		}
		
		public bool IsStateEqualAttack(){
			return State == EntityState.Attack;
		}

        /// <summary>
        /// Statistic values are added to BaseValue, so each call accumulates on top of earlier
        /// ones. Stun, blindness, confusion and disarm are not touched here.
        /// </summary>
        protected override void OnPreferenceChange(Statistics boost) {
            base.OnPreferenceChange(boost);

            attackSpeed.BaseValue += boost.GetStatistic(StatisticType.AttackSpeed).Value;
            attackRange.BaseValue += boost.GetStatistic(StatisticType.AttackRange).Value;
            attackDmg.BaseValue += boost.GetStatistic(StatisticType.Damage).Value;

            vampirism.BaseValue += boost.GetStatistic( StatisticType.Vampirism).Value;

            distortion.BaseValue += boost.GetStatistic(StatisticType.Distortion).Value;
            expertise.BaseValue += boost.GetStatistic(StatisticType.Expertise).Value;

            cooldownReduction.BaseValue += boost.GetStatistic(StatisticType.CooldownReduction).Value;
        }

        #region bust

        /// <summary>
        /// Each boost type goes to its matching preference. Types not listed here reach only the
        /// base Entity handling.
        /// </summary>
        public override void OnBoostRecieve(EntityBoost boost)
        {
            base.OnBoostRecieve(boost);
            
            if (boost.type == BoostType.ASpeed)
                attackSpeed.AddBoost(boost);
            if (boost.type == BoostType.Attack)
                attackDmg.AddBoost(boost);
            
            if (boost.type == BoostType.Stunned)
                stunPref.AddBoost(boost);
            
            if (boost.type == BoostType.Vampirism)
                vampirism.AddBoost((boost));

            if (boost.type == BoostType.Distortion)
                distortion.AddBoost(boost);
            if (boost.type == BoostType.Expertise)
                expertise.AddBoost(boost);

            if (boost.type == BoostType.Blind)
                blindness.AddBoost(boost);
            if (boost.type == BoostType.Confusion)
                confusion.AddBoost(boost);
            
            if (boost.type == BoostType.Disarm)
                disarm.AddBoost(boost);
            
            if (boost.type == BoostType.CooldownReduction)
                cooldownReduction.AddBoost(boost);
            
            if (boost.type == BoostType.AttackRange)
                attackRange.AddBoost(boost);
        }

        /// <summary>
        /// Mirror of OnBoostRecieve; the boost must be removed from the same preference it was
        /// added to.
        /// </summary>
        public override void OnBoostRemove(EntityBoost boost)
        {
            base.OnBoostRemove(boost);
            
            switch (boost.type)
            {
                case BoostType.ASpeed:
                    attackSpeed.RemoveBoost(boost);
                    break;
                case BoostType.Attack:
                    attackDmg.RemoveBoost(boost);
                    break;
                case BoostType.Stunned:
                    stunPref.RemoveBoost(boost);
                    break;
                case BoostType.Vampirism:
                    vampirism.RemoveBoost(boost);
                    break;
                case BoostType.Distortion:
                    distortion.RemoveBoost(boost);
                    break;
                case BoostType.Expertise:
                    expertise.RemoveBoost(boost);
                    break;
                case BoostType.Blind:
                    blindness.RemoveBoost(boost);
                    break;
                case BoostType.Confusion:
                    confusion.RemoveBoost(boost);
                    break;
                case BoostType.Disarm:
                    disarm.RemoveBoost(boost);
                    break;
                case BoostType.CooldownReduction:
                    cooldownReduction.RemoveBoost(boost);
                    break;
                case BoostType.AttackRange:
                    attackRange.RemoveBoost(boost);
                    break;
            }
        }

        /// <summary>
        /// Appends every non-empty boost list to the base set. BoostCheck runs on each list before
        /// it is appended, except the stun list. Concat is lazy, so the lists are read when the
        /// result is enumerated.
        /// </summary>
        public override IEnumerable<EntityBoost> AllCollectedBoosts
        {
            get
            {
                var all = base.AllCollectedBoosts;
                
                if (attackSpeed.Boosts.Count > 0)
                {
                    attackSpeed.BoostCheck();
                    all = all.Concat(attackSpeed.Boosts);
                }
                
                if (attackDmg.Boosts.Count > 0)
                {
                    attackDmg.BoostCheck();
                    all = all.Concat(attackDmg.Boosts);
                }
                
                if (stunPref.Boosts.Count > 0)
                {
                    all = all.Concat(stunPref.Boosts);
                }
                
                if (blindness.Boosts.Count > 0)
                {
                    blindness.BoostCheck();
                    all = all.Concat(blindness.Boosts);
                }
                
                if (confusion.Boosts.Count > 0)
                {
                    confusion.BoostCheck();
                    all = all.Concat(confusion.Boosts);
                }

                if (distortion.Boosts.Count > 0)
                {
                    distortion.BoostCheck();
                    all = all.Concat(distortion.Boosts);
                }

                if (expertise.Boosts.Count > 0)
                {
                    expertise.BoostCheck();
                    all = all.Concat(expertise.Boosts);
                }
                
                if (disarm.Boosts.Count > 0)
                {
                    disarm.BoostCheck();
                    all = all.Concat(disarm.Boosts);
                }
                
                if (cooldownReduction.Boosts.Count > 0)
                {
                    cooldownReduction.BoostCheck();
                    all = all.Concat(cooldownReduction.Boosts);
                }
                
                if (vampirism.Boosts.Count > 0)
                {
                    vampirism.BoostCheck();
                    all = all.Concat(vampirism.Boosts);
                }
                
                if (attackRange.Boosts.Count > 0)
                {
                    attackRange.BoostCheck();
                    all = all.Concat(attackRange.Boosts);
                }
                
                return all;
            }
        }
        #endregion

        #region IAttacker implementation

        
        public IEntityControllable AttackTarget
        {
            get { return entityTarget; }
            // Targets are normalised to value.IEntity before comparison, so two wrappers of the
            // same entity count as no change.
            set
            {
                if (value != null)
                {
                    value = value.IEntity;
                }

                if (entityTarget == value)
                    return;
                
                // Both change events fire before the targetability check. They run even when the
                // game master then returns without assigning.
                if (onTargetChange != null)
                    onTargetChange(value);
                
                if (onAttackTargetChanged != null)
                    onAttackTargetChanged(this, value);

                if (value == null)
                {
                    entityTarget = null;
                    return;
                }

                // Heroes skip the check. The game master refuses an untargetable target. Other
                // clients assign it anyway and log a warning.
                if (!value.IsTargetableBy(this) && EntityType != EType.Hero)
                {
                    if (NetworkManager.IsGameMaster)
                        return;
                    
                    Debug.LogWarning(ToString() + " can NOT target entity " + value.ToString() + ", but targetting anyway..");
                }
                
                entityTarget = value;
            }
        }

        public bool HasAttackTarget
        {
            get { return !(entityTarget == null); }
        }

        public AttackMode AttackMode
        {
            get; set;
        }

        public float AttackSpeed
        {
            get
            {
                return attackSpeed.FullValue;
            }
        }

        public float AttackSpeedBoostValue
        {
            get
            {
                return attackSpeed.BoostValue;
            }
        }
        public float AttackSpeedBase
        {
            get
            {
                return attackSpeed.BaseValue;
            }
        }

        /// <summary>
        /// Seconds per attack: speed 2 gives 0.5 s. A FullValue of 0 would yield infinity.
        /// </summary>
        public float AttackInterval
        {
            get
            {
                return 1.0f / attackSpeed.FullValue;
            }
        }

        public virtual float AttackRange
        {
            get { return attackRange.FullValue; }
        }
        // point, when attack/cast animation is finishing
        // point, in the end of this timeframe - Hit/Shoot/Attack event will be raised
        public bool IsPreparingAttack
        {
            // True from the swing start until the wind-up ends, plus one frame of slack via
            // deltaTime.
            get
            {
                return Time.time < LastAttackTime + AttackPreparationTime + Time.deltaTime;
            }
        }
        public bool IsFinishingAttack
        {
            get;
            protected set;
        }

        public float Distortion { get { return distortion.FullValue; } }
        public float Expertise { get { return expertise.FullValue; } }

        public float Damage
        {
            get { return attackDmg.FullValue; }
        }

        public float DamageBoostValue
        {
            get { return attackDmg.BoostValue; }
        }

        public float DamageBase
        {
            get { return attackDmg.BaseValue; }
        }

        public List<EntityBoost> DamageBoosts
        {
            get { return attackDmg.Boosts; }
        }

        public float Vampirism { get { return vampirism.FullValue; } }

        public virtual bool IsStunned
        {
            get { return stunPref.FullValue > 0; }
        }

        public bool IsBlind
        {
            get { return blindness.FullValue > 0; }
        }

        public bool IsConfused
        {
            get { return confusion.FullValue > 0; }
        }

        public bool IsDisarmed
        {
            get { return disarm.FullValue > 0; }
        }

        public virtual bool IsWorldBaned
        {
            get { return false; }
        }

        public virtual bool IsSilenced
        {
            get { return false; }
        }

        // NON COMPLETED METHOD CHECK
        // If somebody decide to block something in previously unknow way
        public bool IsCastingBlockedByBoostsOrDeath
        {
            get
            {
                return
                    State == EntityState.Dead ||
                    IsWorldBaned ||
                    IsSilenced ||
                    IsStunned ;
            }
        }


        public float CooldownReduction { get { return cooldownReduction.FullValue; } }

        public BulletEffect SimpleAttackBullet
        {
            get
            {
                return simpleAttackBullet;
            }
            set
            {
                simpleAttackBullet = value;
            }
        }

        bool _isAutoTargetEnabled = false;

        public bool IsAutoTargetEnabled
        {
            get
            {
                // The stored flag alone is not enough. The entity must also be visible and have
                // AutoAttack set in its options.
                return _isAutoTargetEnabled && IsVisible && options.AutoAttack;
            }
            set
            {
                _isAutoTargetEnabled = value;
            }
        }


        public float LastAttackTime
        {
            get { return lastAttackTime; }
        }
        
        /// <summary>
        /// The margin widens the range: range 5 with margin 0.5 checks 5.5.
        /// </summary>
        public bool HasInAttackRange(IEntityControllable target, float margin = 0)
        {
            return HasInRange(target, AttackRange + margin);
        }

        protected void SetLastAttackTime(float time)
        {
            lastAttackTime = time;
        }

        /// <summary>
        /// The getter returns seconds, but the setter stores a fraction. Example: interval 0.5 s
        /// with fraction 0.4 gives min(0.5, 1) * 0.4 = 0.2 s.
        /// </summary>
        public float AttackPreparationTime
        {
            get
            {
                return Mathf.Min(AttackInterval, baseAttackAnimTime) * attackPreparingFracTime;
            }
            set
            {
                attackPreparingFracTime = value;
            }
        }

        /// <summary>
        /// LastCastedSkill is written through the controller's entity rather than through this
        /// reference.
        /// </summary>
        protected IAttackerControllable thisAttacker
        {
            get
            {
                return (IAttackerControllable)this.controller.Entity;
            }
        }

        public AttackerVisual AttackerVisual { get { return attackerVisual; } }

        /// <summary>
        /// Dispatches on the skill's targeting type to the matching overload. Only None activates
        /// here and updates LastAttackTime. Any other unhandled type just logs a warning, yet still
        /// records the skill and enters Cast.
        /// </summary>
        public virtual void UseSkill(Skill skill, SkillParams data)
        {
            if (skill.TargetingType == Skill.TargetType.Entity)
                UseSkill(skill, data.targetEntity);
            else if (skill.TargetingType == Skill.TargetType.Pos)
                UseSkill(skill, data.targetPosition);
            else if (skill.TargetingType == Skill.TargetType.Line)
                UseSkill(skill, data.startPosition, data.endPosition);
            else if (skill.TargetingType == Skill.TargetType.Curve )
                UseSkill(skill, data.points);
            else
            {
                if(skill.TargetingType == Skill.TargetType.None)
                {
                    skill.Activate();
                    SetLastAttackTime(Time.time);

                }
                else
                    Debug.LogWarning("Bad skill targeting type for this method - NONE targeting type only skill allowed\n" + skill.name);

                this.thisAttacker.LastCastedSkill = skill;
                State = EntityState.Cast;
            }
        }

        /// <summary>
        /// Sets the target before activating the skill. The attack-time update delays the next
        /// auto-attack by a full interval.
        /// </summary>
        public virtual void UseSkill(Skill skill, IEntityControllable reciever)
        {
            AttackTarget = reciever;
            skill.Activate(reciever); 
            SetLastAttackTime(Time.time);
            this.thisAttacker.LastCastedSkill = skill;
            State = EntityState.Cast;
        }
        /// <summary>
        /// Unlike the entity overload, this one does not update LastAttackTime, so auto-attack
        /// timing is unaffected. The line and curve overloads below behave the same way.
        /// </summary>
        public virtual void UseSkill(Skill skill, Vector3 position)
        {
            if (skill.TargetingType == Skill.TargetType.Pos)
                skill.Activate(position);
            else
                Debug.LogWarning("Bad skill type for this method - position targeting skill type only skill allowed\n" + skill.name);

            this.thisAttacker.LastCastedSkill = skill;
            State = EntityState.Cast;
        }

        public virtual void UseSkill(Skill skill, Vector3 beg, Vector3 end)
        {
            if (skill.TargetingType == Skill.TargetType.Line)
                skill.Activate(beg, end);
            else
                Debug.LogWarning("Bad skill type for this method - line(begin+end) targeting skill type only skill allowed\n" + skill.name);

            this.thisAttacker.LastCastedSkill = skill;
            State = EntityState.Cast;
        }

        public virtual void UseSkill(Skill skill, Vector3[] points)
        {
            if (skill.TargetingType == Skill.TargetType.Curve)
                skill.Activate(points);
            else
                Debug.LogWarning("Bad skill type for this method - line(begin+end) targeting skill type only skill allowed\n" + skill.name);

            this.thisAttacker.LastCastedSkill = skill;
            State = EntityState.Cast;
        }

        /// <summary>
        /// Throws unless a subclass provides a skill list.
        /// </summary>
        public virtual Skill GetSkill(int id)
        {
            throw new NotSupportedException();
        }

        public virtual int FindSkillId(Skill skill)
        {
            throw new NotSupportedException();
        }

        public Skill LastCastedSkill { get; set; }

        AttackPowerType powerType;
        public AttackPowerType PowerType {get{ return powerType; }}

        public virtual WeaponType WeaponType
        {
            get
            {
                return weaponType;
            }
        }

        #endregion
    }
}
