/*
 * Controller that leaves the Animator's entity state and speed untouched unless
 * attachEntityStateToController is set, in which case the Defaults helpers write both; attack
 * shuffle is always forwarded.
 */
namespace Assets._Animations.CustomAnimationControllers
{
    internal class DebugOnlyAnimController : CustomAnimControllerBase
    {
        #region Fields

        public bool attachEntityStateToController;

        #endregion

        #region CustomAnimControllerBase implementation

        protected override void SetAnimatorFields()
        {
            if (attachEntityStateToController)
            {
                Defaults.SetEntityState(this);
                Defaults.SetSpeed(this);
            }
        }

        protected override void SetAttackShuffleFloat(float value)
        {
            Defaults.SetAttackShuffleFloat(this, value);
        }

        #endregion
    }
}
