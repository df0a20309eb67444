using Assets._Controllable.BasicEntity;

namespace Assets._AI.Actions
{
    /// <summary>
    /// Behaviour-tree actions of an entity that attacks.
    /// </summary>
    public class AttackerActions : EntityActions
    {
        protected IAttackerControllable Attacker { get; private set; }

        public override void Initialize(IEntityControllable entity)
        {
            Attacker = (IAttackerControllable)entity;
            base.Initialize(entity);
        }
    }
}
