using Assets._Controllable.Base;
using Assets._Controllable.BasicEntity;
using Assets._Network.Sender.Base;

/// <summary>
/// Master rules of a team's base: the entity master's hits and the rewards of its fall.
/// </summary>
public class BaseMasterController : EntityMasterController
{
	public override IEntityControllable Entity
	{
		get { return Base; }
	}

	protected IBaseControllable Base { get; set; }

	public override void Initialize()
	{
		Base = Singleton<NetworkManager>.instance.isMultiplayer ?
			new BaseSender(GetEntityComponent<Base>()) :
			(IBaseControllable)GetEntityComponent<Base>();

		base.Initialize();
	}
}
