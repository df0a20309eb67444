using Assets._Controllable.BasicEntity;

/// <summary>
/// Master rules of a chest that sells items: the entity master's hits.
/// </summary>
public class ChestVendorMasterController : EntityMasterController
{
	public override IEntityControllable Entity
	{
		get { return ChestVendor; }
	}

	protected IChestVendorControllable ChestVendor { get; set; }

	public override void Initialize()
	{
		ChestVendor = Singleton<NetworkManager>.instance.isMultiplayer ?
			new ChestVendorSender(GetEntityComponent<ChestVendor>()) :
			(IChestVendorControllable)GetEntityComponent<ChestVendor>();

		base.Initialize();
	}
}
