/*
 * Binds the VendorEntity component as the entity for the plain entity slave controller. It adds no
 * attacking, movement or property handling of its own.
 */
using Assets._Controllable.BasicEntity;
using Assets._Controllable.VendorEntity;

internal class VendorSlaveController : EntitySlaveController {
    public VendorSlaveController() {
    }

    public override IEntityControllable Entity {
        get {
            return this.Vendor;
        }
    }

    protected IVendorEntityControllable Vendor { get; set; }

    public override void Initialize() {
        Vendor = GetEntityComponent<VendorEntity>();

        base.Initialize();
    }
}
