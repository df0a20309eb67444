using Assets._Controllable.BasicEntity;

/// <summary>
/// Master rules of a drop left on the ground until a hero picks it up.
/// </summary>
public class DropMasterController : EntityMasterController
{
	public override IEntityControllable Entity
	{
		get { return Drop; }
	}

	protected IDropControllable Drop { get; set; }

	public override void Initialize()
	{
		Drop = Singleton<NetworkManager>.instance.isMultiplayer ?
			new DropSender(GetEntityComponent<Drop>()) :
			(IDropControllable)GetEntityComponent<Drop>();

		base.Initialize();
	}
}
