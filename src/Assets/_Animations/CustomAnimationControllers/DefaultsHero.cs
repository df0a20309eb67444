/*
 * Hero-specific Animator setters shared by controllers: a BombUsed trigger and an IsStunned bool,
 * both written without checking the Animator for null.
 */
namespace Assets._Animations.CustomAnimationControllers
{
    public static class DefaultsHero
    {
        public static void SetBombUsedTrigger(IAnimDefaultable animCtrl)
        {
            animCtrl.animator.SetTrigger("BombUsed");
        }

        public static void SetIsStunned(IAnimDefaultable animCtrl, bool isStunned)
        {
            animCtrl.animator.SetBool("IsStunned", isStunned);
        }
    }
}
