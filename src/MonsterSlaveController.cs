/*
 * Binds the Monster component, held only as IMoverControllable, as entity, attacker and mover for
 * the shared mover slave logic. Because Monster is returned as IAttackerControllable, that
 * interface is convertible from IMoverControllable.
 */
using Assets._Controllable.BasicEntity;

internal class MonsterSlaveController : MoverSlaveController {
    public MonsterSlaveController() {
    }

    public override IEntityControllable Entity {
        get {
            return this.Monster;
        }
    }

    protected override IAttackerControllable Attacker {
        get {
            return this.Monster;
        }
    }

    protected override IMoverControllable Mover {
        get {
            return this.Monster;
        }
    }

    protected IMoverControllable Monster { get; set; }

    public override void Initialize() {
        this.Monster = GetEntityComponent<Monster>();
        base.Initialize();
    }
}
