using Assets._Controllable.BasicEntity;

/// <summary>
/// The chest neither attacks nor moves, so it gets only the base entity sync.
/// </summary>
internal class ChestSlaveController : EntitySlaveController {
    public override IEntityControllable Entity {
        get {
            return this.Controlled;
        }
    }

    protected IChestControllable Controlled { get; set; }

    public override void Initialize() {
        Controlled = GetEntityComponent<Chest>();
        base.Initialize();
    }
}
