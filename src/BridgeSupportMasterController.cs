using Assets._Controllable.BasicEntity;

/// <summary>
/// Master rules of a bridge's support: heroes' plain hits break it, and the bridge falls with it.
/// </summary>
public class BridgeSupportMasterController : EntityMasterController
{
	public override IEntityControllable Entity
	{
		get { return BridgeSupport; }
	}

	protected IBridgeSupportControllable BridgeSupport { get; set; }

	public override void Initialize()
	{
		BridgeSupport = Singleton<NetworkManager>.instance.isMultiplayer ?
			new BridgeSupportSender(GetEntityComponent<BridgeSupport>()) :
			(IBridgeSupportControllable)GetEntityComponent<BridgeSupport>();

		base.Initialize();
	}
}
