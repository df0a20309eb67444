/*
 * Binds the Worker component, held as IMoverControllable, as entity, attacker and mover for the
 * shared mover slave logic. It must be assigned before base.Initialize, because that method passes
 * Mover to the path component.
 */
using Assets._Controllable.BasicEntity;

internal class WorkerSlaveController : MoverSlaveController {
    public WorkerSlaveController() {
    }

    private IMoverControllable Worker { get; set; }

    public override void Initialize() {
        this.Worker = GetEntityComponent<Worker>();

        base.Initialize();
    }

    protected override IMoverControllable Mover {
        get {
            return this.Worker;
        }
    }

    protected override IAttackerControllable Attacker {
        get {
            return this.Worker;
        }
    }

    public override IEntityControllable Entity {
        get {
            return this.Worker;
        }
    }
}
