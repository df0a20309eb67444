/*
 * Binds the EntityActivator component as both Entity and Attacker for the shared attacker slave
 * logic. Initialize must run first, because until then Activator is null.
 */
using Assets._Controllable.BasicEntity;

class EntityActivatorSlaveController : AttackerSlaveController {
    public EntityActivatorSlaveController() {
    }

    protected IEntityActivatorControllable Activator { get; set; }

    public override IEntityControllable Entity {
        get {
            return Activator;
        }
    }

    protected override IAttackerControllable Attacker {
        get {
            return Activator;
        }
    }

    public override void Initialize() {
        Activator = GetEntityComponent<EntityActivator>();

        base.Initialize();
    }
}
