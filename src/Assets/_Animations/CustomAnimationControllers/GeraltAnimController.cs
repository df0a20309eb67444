/*
 * Drives a hero Animator from its animation state plus direct hooks on the hero's stance and skill
 * events. On each state update it writes the entity state, fires an alchemy trigger while skill 2
 * is set, sets dual wielding for stance 3 or above, and applies the speed. In Start, after the
 * base class has found the Hero, it subscribes to sword and sign skill events, whose handlers set
 * Animator triggers directly without going through animState, and to stance changes so it can
 * raise onSecondSwordFirstUnsheathe. OnDestroy removes these subscriptions.
 */
using System;
using UnityEngine;
using Debug = UnityMock.Debug;

namespace Assets._Animations.CustomAnimationControllers
{
    /// <summary>
    /// Entity animation controller based on <see cref="TrollAnimController"/>
    /// </summary>
    internal class GeraltAnimController : HeroCustomAnimController
    {
        #region Fields and Properties

        /// <summary>
        /// Skill indices passed to Hero.GetSkill and compared with animState.skillId.
        /// </summary>
        private const int WayOfTheSwordID = 0;
        private const int WayOfSignsID = 1;
        private const int WayOfAlchemyID = 2;

        /// <summary>
        /// Raised at most once per controller, when a stance change first takes the hero from below
        /// stance 3 to stance 3 or above.
        /// </summary>
        public event Action<GeraltAnimController> onSecondSwordFirstUnsheathe;

        #endregion

        #region Unity lifecycle

        protected override void Start()
        {
            // base.Start must run first: it sets Hero, which every subscription below uses.
            base.Start();

            AttachToWayOfTheSwordEvents();
            AttachToWayOfSignsEvents();
            SetSecondSwordUnsheatheTrigger();
        }

        private void SetSecondSwordUnsheatheTrigger()
        {
            Hero.onStanceChange += Hero_onStanceChange;
        }

        private void Hero_onStanceChange(IHeroControllable sender, int before, int after)
        {
            // Any change ending in stance 3 or above removes this handler, so later changes are
            // ignored; e.g. 1 to 3 raises the event, while a first change from 3 to 4 unsubscribes
            // without raising it.
            if (after >= 3)
            {
                if (before < 3)
                {
                    if (onSecondSwordFirstUnsheathe != null)
                        onSecondSwordFirstUnsheathe(this);
                }
                Hero.onStanceChange -= Hero_onStanceChange;
            }
        }

        #endregion

        #region CustomAnimControllerBase implementation

        protected override void SetAnimatorFields()
        {
            Defaults.SetEntityState(this);
            SetPotionTrigger();
            SetDualWieldBool();
            Defaults.SetSpeed(this);
        }

        #endregion

        #region Event handlers

        private void AttachToWayOfSignsEvents()
        {
            // A missing skill, or one of another type that makes the as-cast null, ends in a
            // NullReferenceException caught here so Start still finishes; that skill's triggers
            // are then never set.
            try
            {
                var skill = Hero.GetSkill(WayOfSignsID).ScriptableSkill as ScriptableSkills.WayOfSigns;
                skill.onUsed += wayOfSigns_onUsed;
                skill.onPutOnGround += wayOfSigns_onPutOnGround;
            }
            catch (NullReferenceException e)
            {
                Debug.LogWarning("[GeraltAnimControllers] Where a mah skills? Can't connect to my signs events...\n" + e, this);
            }
        }

        /// <summary>
        /// Sign and sword handlers set triggers directly on the Animator, independent of animState
        /// and SetAnimatorFields.
        /// </summary>
        private void wayOfSigns_onPutOnGround(ScriptableSkills.WayOfSigns obj)
        {
            animator.SetTrigger("SignPutOnTheGround");
        }

        private void wayOfSigns_onUsed(ScriptableSkills.WayOfSigns obj)
        {
            animator.SetTrigger("SignUsed");
        }

        private void AttachToWayOfTheSwordEvents()
        {
            try
            {
                var skill = Hero.GetSkill(WayOfTheSwordID).ScriptableSkill as ScriptableSkills.WayOfSword;
                skill.onFirstUse += wayOfSword_onFirstUse;
                skill.onSecondUse += wayOfSword_onSecondUse;
                skill.onThirdUse += wayOfSword_onThirdUse;
            }
            catch (NullReferenceException e)
            {
                Debug.LogWarning("[GeraltAnimControllers] Where a mah skills? Can't connect to my sword events...\n" + e, this);
            }
        }

        private void wayOfSword_onThirdUse(ScriptableSkills.WayOfSword obj)
        {
            SetSwordThirdUse();
        }

        private void wayOfSword_onSecondUse(ScriptableSkills.WayOfSword obj)
        {
            SetSwordSecondUse();
        }

        private void wayOfSword_onFirstUse(ScriptableSkills.WayOfSword obj)
        {
            SetSwordFirstUse();
        }
        #endregion

        #region Animator setters

        private void SetDualWieldBool()
        {
            // Stance 3 or above counts as dual wielding, the same threshold that raises
            // onSecondSwordFirstUnsheathe.
            if (animState.stance >= 3)
            {
                animator.SetBool("IsDualWielding", true);
            }
            else
            {
                animator.SetBool("IsDualWielding", false);
            }
        }

        private void SetSignTrigger()
        {
            if (animState.skillId == WayOfSignsID)
            {
                animator.SetTrigger("SignUsed");
            }
        }

        private void SetPotionTrigger()
        {
            // Fires on every SetAnimatorFields call whose animState still carries skill 2, not
            // only the first one.
            if (animState.skillId == WayOfAlchemyID)
            {
                animator.SetTrigger("AlchemyUsed");
            }
        }

        private void SetSwordFirstUse()
        {
            animator.SetTrigger("SwordFirstUse");
        }

        private void SetSwordSecondUse()
        {
            animator.SetTrigger("SwordSecondUse");
        }

        private void SetSwordThirdUse()
        {
            animator.SetTrigger("SwordThirdUse");
        }

        #endregion

        protected override void SetAttackShuffleFloat(float value)
        {
            // Maps the value to 0 or 1: value times 2 is truncated toward zero and clamped, so
            // anything below 0.5 gives 0; e.g. 0.3 gives 0.6, truncated to 0, and 0.7 gives 1.4,
            // truncated to 1.
            animator.SetFloat("AttackNumber", Mathf.Clamp01((int)(value * 2)));
        }

        protected override void SetBombUsedTrigger()
        {
            DefaultsHero.SetBombUsedTrigger(this);
        }

        protected override void SetIsStunned(bool isStunned)
        {
            DefaultsHero.SetIsStunned(this, isStunned);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (Hero != null)
            {
                // Removing a handler that is not subscribed, such as one already removed in
                // Hero_onStanceChange, has no effect.
                Hero.onStanceChange -= Hero_onStanceChange;
                // Each skill is unsubscribed in its own try, so a failure on the sword skill still
                // lets the sign events be removed.
                try {
                    var skill = Hero.GetSkill(WayOfTheSwordID).ScriptableSkill as ScriptableSkills.WayOfSword;
                    if (skill != null)
                    {
                        skill.onFirstUse -= wayOfSword_onFirstUse;
                        skill.onSecondUse -= wayOfSword_onSecondUse;
                        skill.onThirdUse -= wayOfSword_onThirdUse;
                    }
                }
                catch (Exception e)
                {
                    Debug.LogWarning("[GeraltAnimController] Exception in OnDestroy (harmless)\n" + e, this);
                }
                try {
                    var signs = Hero.GetSkill(WayOfSignsID).ScriptableSkill as ScriptableSkills.WayOfSigns;
                    if (signs != null)
                    {
                        signs.onUsed -= wayOfSigns_onUsed;
                        signs.onPutOnGround -= wayOfSigns_onPutOnGround;
                    }
                }
                catch (Exception e)
                {
                    Debug.LogWarning("[GeraltAnimController] Exception in OnDestroy (harmless)\n" + e, this);
                }
            }
        }
    }
}
