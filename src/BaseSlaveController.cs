using Assets._Controllable.BasicEntity;

/// <summary>
/// The base neither attacks nor moves, so it gets only the base entity sync.
/// </summary>
internal class BaseSlaveController : EntitySlaveController {
    public override IEntityControllable Entity {
        get {
            return this.Controlled;
        }
    }

    protected Assets._Controllable.Base.IBaseControllable Controlled { get; set; }

    public override void Initialize() {
        Controlled = GetEntityComponent<Assets._Controllable.Base.Base>();
        base.Initialize();
    }
}
