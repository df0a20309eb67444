/*
 * Shared Animator setters that any IAnimDefaultable controller can call to write its animState
 * into standard parameters; only SetAttackShuffleFloat checks for a missing Animator.
 */
namespace Assets._Animations.CustomAnimationControllers
{
    public static class Defaults
    {
        public static void SetAttackShuffleFloat(IAnimDefaultable animCtrl, float value)
        {
            if (animCtrl.animator != null)
            {
                animCtrl.animator.SetFloat("AttackShuffle", value);
            }
        }

        public static void SetEntityState(IAnimDefaultable animCtrl)
        {
            animCtrl.animator.SetInteger("EntityState", animCtrl.animState.entityState);
        }

        public static void SetSpeed(IAnimDefaultable animCtrl)
        {
            animCtrl.animator.speed = animCtrl.animState.speed;
        }

        public static void SetIsSlowedDown(IAnimDefaultable animCtrl)
        {
            // IsSlowedDown is true only for the Slow boost and is reset to false for every other
            // value.
            if (animCtrl.animState.animStateBoost == ((int)AnimStateBoosts.Slow))
                animCtrl.animator.SetBool("IsSlowedDown", true);
            else
                animCtrl.animator.SetBool("IsSlowedDown", false);
        }
    }
}
