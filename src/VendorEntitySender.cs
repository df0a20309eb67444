/*
 * Wraps a VendorEntity in EntitySender, passing 0.3f to the base, and keeps a typed reference; it
 * adds nothing else.
 */
using Assets._Controllable.BasicEntity;
using Assets._Network.Codes;
using Assets._Network.Sender.BasicEntity;

// ReSharper disable once CheckNamespace
internal class VendorEntitySender : EntitySender, IVendorEntityControllable
{
    private readonly VendorEntity vendor;

    public VendorEntitySender(VendorEntity entity) : base(entity, 0.3f)
    {
        vendor = entity;
    }
}
