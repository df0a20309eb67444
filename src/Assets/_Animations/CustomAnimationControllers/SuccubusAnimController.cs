/*
 * Writes the hero's animation state to the Animator: entity state, a blink trigger for skill 0,
 * Sucking and Ulti flags from the stance, a trigger when the entity state changed, and the
 * playback speed. Bomb and stun hooks only log warnings.
 */
using Assets._Controllable.BasicEntity;
using UnityEngine;
using Debug = UnityMock.Debug;

namespace Assets._Animations.CustomAnimationControllers
{
    internal class SuccubusAnimController : HeroCustomAnimController
    {
        private const int BlinkSkillID = 0;

        protected override void SetAnimatorFields()
        {
            // Read before SetEntityState overwrites it, so the trigger below fires only when the
            // new value differs.
            int previousEntityState = animator.GetInteger("EntityState");

            Defaults.SetEntityState(this);

            SetBlinkTrigger();
            SetSucking();

            SetUlti();

            SetEntityStateChangedTrigger(previousEntityState);

            SetSpeed();
        }

        private void SetBlinkTrigger()
        {
            // A skillId of -1, the SetState default, never matches, so the trigger needs skill 0
            // passed explicitly.
            if (animState.skillId == BlinkSkillID)
            {
                animator.SetTrigger("Blink");
            }
        }

        private void SetSpeed()
        {
            // While sucking in the Active state, playback is forced to speed 1 whatever
            // animState.speed holds; e.g. a speed of 0.5 still plays at 1.
            if (IsSucking() && (animState.entityState == (int)EntityState.Active))
            {
                animator.speed = 1;
            }
            else
                animator.speed = animState.speed;
        }

        private void SetEntityStateChangedTrigger(int previousEntityState)
        {
            if (previousEntityState != animState.entityState)
            {
                animator.SetTrigger("EntityStateChanged");
            }
        }

        private void SetUlti()
        {
            // Shield counts both as Ulti and as sucking in IsSucking, so both bools are true in
            // that stance.
            if (animState.stance == (int)HeroStance.Ultimate
             || animState.stance == (int)HeroStance.Shield)
            {
                animator.SetBool("Ulti", true);
            }
            else
            {
                animator.SetBool("Ulti", false);
            }
        }

        private void SetSucking()
        {
            if (IsSucking())
            {
                animator.SetBool("Sucking", true);
            }
            else
            {
                animator.SetBool("Sucking", false);
            }
        }

        private bool IsSucking()
        {
            return animState.stance == (int)HeroStance.Flail
             || animState.stance == (int)HeroStance.Shield;
        }

        protected override void SetAttackShuffleFloat(float value)
        {
            Defaults.SetAttackShuffleFloat(this, value);
        }

        protected override void SetBombUsedTrigger()
        {
            Debug.LogWarning("[SuccubusAnimController] Show throwing bomb? I don't know how to do it. Teach me <3", this);
        }

        protected override void SetIsStunned(bool isStunned)
        {
            Debug.LogWarning("[SuccubusAnimController] I can't animate being stunned yet <3", this);
        }
    }
}
