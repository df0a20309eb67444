/*
 * Binds the Tower component as both Entity and Attacker for the shared attacker slave logic. It
 * adds no behaviour of its own, and Initialize must run before either property returns a value.
 */
using Assets._Controllable.BasicEntity;
using Assets._Controllable.Tower;

internal class TowerSlaveController : AttackerSlaveController {
    public TowerSlaveController() {
    }

    public override IEntityControllable Entity {
        get {
            return this.Tower;
        }
    }

    protected override IAttackerControllable Attacker {
        get {
            return this.Tower;
        }
    }

    protected ITowerControllable Tower { get; set; }

    public override void Initialize() {
        Tower = GetEntityComponent<Assets._Controllable.Tower.Tower>();
        base.Initialize();
    }
}
