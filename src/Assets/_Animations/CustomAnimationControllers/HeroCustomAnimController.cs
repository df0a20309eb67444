/*
 * Base for hero controllers: in Start it finds the Hero on this object or a parent and routes its
 * bomb and stun events to abstract hooks, so each subclass decides what the Animator shows.
 */
using Assets._Controllable.BasicEntity;

namespace Assets._Animations.CustomAnimationControllers
{
    internal abstract class HeroCustomAnimController : CustomAnimControllerBase
    {
        public Hero Hero { get; private set; }

        protected override void Start()
        {
            base.Start();

            // A Hero must be found here, because the subscriptions in AttachToEntityEvents
            // dereference it.
            Hero = GetComponent<Hero>() ?? GetComponentInParent<Hero>();
            AttachToEntityEvents();
        }

        private void AttachToEntityEvents()
        {
            Hero.onBombUsed += Hero_onBombUsed;
            Hero.onStunned += Hero_onStunned;
            Hero.onStunEnded += Hero_onStunEnded;
        }

        private void Hero_onStunned(IEntityControllable obj)
        {
            SetIsStunned(true);
        }

        private void Hero_onStunEnded(IEntityControllable obj)
        {
            SetIsStunned(false);
        }

        private void Hero_onBombUsed(Hero arg1, _Inventory.New.Item arg2)
        {
            SetBombUsedTrigger();
        }

        protected abstract void SetBombUsedTrigger();
        protected abstract void SetIsStunned(bool isStunned);
    }
}
