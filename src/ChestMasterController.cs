using Assets._Controllable.BasicEntity;

/// <summary>
/// Master rules of a team's chest of intel: the entity master's hits and the rewards of its theft.
/// </summary>
public class ChestMasterController : EntityMasterController
{
	public override IEntityControllable Entity
	{
		get { return Chest; }
	}

	protected IChestControllable Chest { get; set; }

	public override void Initialize()
	{
		Chest = Singleton<NetworkManager>.instance.isMultiplayer ?
			new ChestSender(GetEntityComponent<Chest>()) :
			(IChestControllable)GetEntityComponent<Chest>();

		base.Initialize();
	}
}
