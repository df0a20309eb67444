/*
 * Writes the hero's animation state to the Animator: entity state, slowed-down flag, a
 * range-attack flag for stance 0, one trigger per matching skill id or custom animation, and
 * speed. Attack shuffle maps to an AttackNumber of 0 or 1; bomb and stun hooks only log warnings.
 */
using UnityEngine;
using Debug = UnityMock.Debug;

namespace Assets._Animations.CustomAnimationControllers
{
    /// <summary>
    /// Entity animation controller based on <see cref="CustomAnimControllerBase"/>...
    /// ...was used as example to make animation controllers for other entities
    /// </summary>
    internal class TrollAnimController : HeroCustomAnimController
    {
        protected override void SetAnimatorFields()
        {
            Defaults.SetEntityState(this);
            Defaults.SetIsSlowedDown(this);
            SetIsRangeAttacking();
            SetSkillTriggers();
            Defaults.SetSpeed(this);
        }

        private void SetSkillTriggers()
        {
            // Each trigger is set on every SetAnimatorFields call while animState still matches,
            // so repeated updates with the same skill fire it again.
            SetStoneTossUsed();
            SetEarthquakeUsed();
            SetJaggedStoneUsed();
            SetTrollCharge();
            SetGroundHit();
        }

        private void SetGroundHit()
        {
            // customAnimEnum is multiplied by 100000 before the comparison, matching the scale in
            // AnimState.ToString; e.g. 7 compares as 700000.
            if ((animState.customAnimEnum * 100000) == ((int)AnimationEnum.Hero1UltimateGroundHit))
            {
                animator.SetTrigger("UltiGroundHit");
            }
        }

        private void SetTrollCharge()
        {
            if ((animState.customAnimEnum * 100000) == ((int)AnimationEnum.Hero1UltimateCharge))
            {
                animator.SetTrigger("UltiChargeStarted");
            }
        }

        private void SetJaggedStoneUsed()
        {
            if (animState.skillId == 2)
            {
                animator.SetTrigger("JaggedStoneUsed");
            }
        }

        private void SetEarthquakeUsed()
        {
            if (animState.skillId == 1)
            {
                animator.SetTrigger("EarthquakeUsed");
            }
        }

        private void SetStoneTossUsed()
        {
            if (animState.skillId == 0)
            {
                animator.SetTrigger("StoneTossUsed");
            }
        }

        private void SetIsRangeAttacking()
        {
            animator.SetBool("IsRangeAttacking", animState.stance == 0);
        }

        protected override void SetAttackShuffleFloat(float value)
        {
            // Any value below 0.5 gives 0 and 0.5 or more gives 1; e.g. 0.49 doubles to 0.98 and
            // truncates to 0.
            animator.SetFloat("AttackNumber", Mathf.Clamp01((int)(value * 2)));
        }

        protected override void SetBombUsedTrigger()
        {
            Debug.LogWarning("[TrollAnimController] I dunno hou to throw da bumb.", this);
        }

        protected override void SetIsStunned(bool isStunned)
        {
            Debug.LogWarning("[TrollAnimController] I dunno how stunned troll behaves, lol.", this);
        }
    }
}
