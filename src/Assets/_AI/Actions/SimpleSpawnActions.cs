using Assets._Controllable.BasicEntity;

namespace Assets._AI.Actions
{
    /// <summary>
    /// Behaviour-tree actions of a skill spawn, which acts on behalf of its owner.
    /// </summary>
    public class SimpleSpawnActions : EntityActions
    {
        protected ISpawnControllable Spawn { get; private set; }

        protected IEntityControllable Owner
        {
            get { return Spawn.SpawnOwner; }
        }

        public override void Initialize(IEntityControllable entity)
        {
            Spawn = (ISpawnControllable)entity;
            base.Initialize(entity);
        }
    }
}
