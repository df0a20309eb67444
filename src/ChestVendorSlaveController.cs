using Assets._Controllable.BasicEntity;

/// <summary>
/// The chest vendor neither attacks nor moves, so it gets only the base entity sync.
/// </summary>
internal class ChestVendorSlaveController : EntitySlaveController {
    public override IEntityControllable Entity {
        get {
            return this.Controlled;
        }
    }

    protected IChestVendorControllable Controlled { get; set; }

    public override void Initialize() {
        Controlled = GetEntityComponent<ChestVendor>();
        base.Initialize();
    }
}
