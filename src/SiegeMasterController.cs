using Assets._Controllable.BasicEntity;

/// <summary>
/// Master rules of a siege engine: it fires only when an ally hero aims it, and takes hits.
/// </summary>
public class SiegeMasterController : EntityMasterController
{
	public override IEntityControllable Entity
	{
		get { return Siege; }
	}

	protected ISiegeControllable Siege { get; set; }

	public override void Initialize()
	{
		Siege = Singleton<NetworkManager>.instance.isMultiplayer ?
			new SiegeSender(GetEntityComponent<Siege>()) :
			(ISiegeControllable)GetEntityComponent<Siege>();

		base.Initialize();
	}
}
