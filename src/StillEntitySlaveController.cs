using Assets._Controllable.BasicEntity;

/// <summary>
/// Client copy of an entity that neither attacks nor moves (a base, a chest, a chest vendor): it
/// gets only the base entity sync.
/// </summary>
internal class StillEntitySlaveController : EntitySlaveController {
    public override IEntityControllable Entity {
        get {
            return this.Still;
        }
    }

    protected IEntityControllable Still { get; set; }

    public override void Initialize() {
        Still = GetEntityComponent<Entity>();
        base.Initialize();
    }
}
