/*
 * Base for Animator-driven controllers that store the requested animation in an AnimState value
 * and leave it to subclasses, through SetAnimatorFields, to turn that value into Animator
 * parameters. SetState, SetInstantState and the end of a temporary state all update animState and
 * then go through SetAnimatorFieldsWithOptionalDebug. A temporary state saves the prior state in
 * beforeTmpAnimState, and a coroutine restores it after the given time. Hiding the unit freezes
 * the Animator at speed 0; showing it again restores the speed kept in animState.
 */
using System.Collections;
using Assets._Animations.CustomAnimationControllers;
using Assets._Controllable.BasicEntity;
using UnityEngine;

namespace Assets._Animations
{
    public abstract class CustomAnimControllerBase : AbstractAnimationController, IAnimDefaultable
    {
        #region Fields and Properties

        [HideInInspector]
        public bool useSkillAnims;
        public bool debugLog = false;
        public bool debugSpeed = false;
        protected Animator animator;
        protected MainRenderer renderers;
        private float attackShuffleFloat;

        protected AnimState animState;
        /// <summary>
        /// Non-null exactly while a temporary state is active; it holds the state to return to when
        /// the temporary one ends.
        /// </summary>
        protected AnimState? beforeTmpAnimState;

        /// <summary>
        /// Explicit interface members expose the Animator and current state to the static Defaults
        /// helpers without making them public on this class.
        /// </summary>
        Animator IAnimDefaultable.animator { get { return animator; } }
        AnimState IAnimDefaultable.animState { get { return animState; } }

        #endregion

        #region Lifecycle

        public override void Awake()
        {
            animator = GetComponent<Animator>();

            // With no Animator the component disables itself, and Unity does not run its Start or
            // Update while it is disabled.
            if (animator == null)
            {
                enabled = false;
            }

            renderers = GetComponent<MainRenderer>();
        }

        protected virtual void Start()
        {
            Entity e = GetComponent<Entity>() ?? GetComponentInParent<Entity>();
            if (e)
                e.onVisibleChange += OnUnitVisiblityChange;
            else
                Debug.LogWarning("[AnimationController] No entity found.");
        }

        protected virtual void Update()
        {

        }

        protected virtual void OnDestroy()
        {

        }

        #endregion

        #region Visiblity

        public override void OnUnitVisiblityChange(IEntityControllable entity, bool isVisible)
        {
            if (animator != null)
            {
                // Showing the unit resumes at the last speed kept in animState, which SetSpeed
                // keeps up to date even while the unit is hidden.
                if (isVisible == false)
                    animator.speed = 0;
                else
                    animator.speed = animState.speed;
            }
        }

        #endregion

        #region Set state

        public override void SetTemporaryState(int compoundState, float speed, float time)
        {
            if (animator == null)
                return;

            // Only the first of overlapping temporary states saves the prior state, so nested
            // calls return to the state from before the first one.
            if (!beforeTmpAnimState.HasValue)
                beforeTmpAnimState = animState;

            SetInstantState(compoundState, speed);

            // Each call starts its own timer, and any timer that runs out while a temporary state
            // is active ends it; e.g. calls at 0 s and 3 s, both for 5 s, end the second one at 5
            // s.
            StartCoroutine(TemporaryStateStop(time));
        }

        private IEnumerator TemporaryStateStop(float time)
        {
            // With a time of 0 or less there is no yield, so the restore runs at once inside
            // StartCoroutine, before SetTemporaryState returns.
            if (time > 0)
            {
                yield return new WaitForSeconds(time);
            }

            if (IsTemporaryState)
            {
                animState = beforeTmpAnimState.Value;
                beforeTmpAnimState = null;

                SetAnimatorFieldsWithOptionalDebug();
            }
        }

        public override bool IsTemporaryState { get { return beforeTmpAnimState != null; } }


        public override void SetState(int state, float speed, int specialId = -1, int stance = 0, AnimStateBoosts animStateBoost = AnimStateBoosts.None)
        {
            // Without an Animator or an assigned controller asset the call is dropped and
            // animState keeps its old value.
            if (!animator || !animator.runtimeAnimatorController)
                return;

            animState = new AnimState {
                entityState = state, 
                speed = speed, 
                skillId = specialId, 
                stance = stance, 
                animStateBoost = (int)animStateBoost
            };

            // During a temporary state the new state replaces the saved one instead of reaching
            // the Animator, so it takes effect when the temporary state ends.
            if (beforeTmpAnimState != null)
            {
                beforeTmpAnimState = animState;
                return;
            }

            SetAnimatorFieldsWithOptionalDebug();
        }

        protected virtual void SetAnimatorFieldsWithOptionalDebug()
        {
            if (debugLog)
            {
                Debug.Log("[Custom anim] " + animState);
            }

            if(debugSpeed)
            {
                Debug.Log("[Custom anim] Speed: " + animState.speed);
            }

            SetAnimatorFields();
        }

        protected abstract void SetAnimatorFields();

        public override void SetSlot(int slot)
        {
            Debug.LogError("[AnimationController] This controller does not support Slots", this);
        }

        public override void SetSpeed(float speed)
        {
            if (animator == null)
                return;

            animState.speed = speed;

            // The speed is always stored but applied only while the main renderer is visible; a
            // hidden unit stays frozen and picks up the stored speed in OnUnitVisiblityChange.
            if (renderers.mainRenderer.isVisible)
                animator.speed = speed;
        }

        public override float AttackShuffleFloat
        {
            get
            {
                return attackShuffleFloat;
            }
            set
            {
                // The value is cached even without an Animator, and the subclass hook runs only
                // when one exists.
                attackShuffleFloat = value;

                if (animator == null)
                    return;

                SetAttackShuffleFloat(value);
            }
        }

        protected abstract void SetAttackShuffleFloat(float value);

        public override int CurrentFinalState
        {
            // Combines entityState, skillId, stance and animStateBoost into one summary id;
            // customAnimEnum and speed are not part of it.
            get { return GeneratedAnimationController.CalculateStateSummaryId(animState.entityState, animState.skillId, animState.stance, animState.animStateBoost); }
        }

        public override Animator Animator
        {
            get { return animator; }
        }

        public override void SetInstantState(int compoundState, float speed, float normalizedTime = 0)
        {
            animator.ForceStateNormalizedTime(normalizedTime);
            GeneratedAnimationController.DecomposeStateSummaryId(compoundState,
                                    out animState.entityState,
                                    out animState.skillId,
                                    out animState.stance,
                                    out animState.animStateBoost,
                                    out animState.customAnimEnum);

            SetAnimatorFieldsWithOptionalDebug();
        }

        public override void AddTrail(WeaponTrail trail)
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// The int fields hold enum values cast to int, so subclasses compare them with casted enum
        /// members.
        /// </summary>
        public struct AnimState
        {
            public int entityState;
            public int stance;
            public int skillId;
            public int animStateBoost;
            public int customAnimEnum;
            public float speed;

            public override string ToString()
            {
                // customAnimEnum is multiplied by 100000 before the cast, the same scale
                // TrollAnimController uses when comparing it with AnimationEnum; e.g. 3 prints as
                // the AnimationEnum value 300000.
                return 
                    "entityState: " + entityState + "(" + (EntityState)entityState + "),\t " +
                    "stance: " + stance + ",\t " +
                    "skillId: " + skillId + ",\t " +
                    "animStateBoost: " + animStateBoost + "(" + (AnimStateBoosts)animStateBoost + "),\t " +
                    "customAnimEnum: " + customAnimEnum + "(" + (AnimationEnum)(customAnimEnum * 100000) + ")" 
                    ;
            }

        }
	    #endregion
    }
}
