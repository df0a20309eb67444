using Assets._Controllable.BasicEntity;

/// <summary>
/// Master rules of a spawn that walks and fights (a gargoyle): it fights like any mover, dies when
/// its lifetime is over if it destroys itself, and goes back to its pool once its body has been
/// hidden.
/// </summary>
public class MovingSpawnMasterController : MoverMasterController
{
	public override IEntityControllable Entity
	{
		get { return Spawn; }
	}

	protected override IAttackerControllable Attacker
	{
		get { return Spawn; }
	}

	protected override IMoverControllable Mover
	{
		get { return Spawn; }
	}

	protected IMovingSpawnControllable Spawn { get; set; }

	public override void Initialize()
	{
		Spawn = Singleton<NetworkManager>.instance.isMultiplayer ?
			new MovingSpawnSender(GetEntityComponent<MovingSpawn>()) :
			(IMovingSpawnControllable)GetEntityComponent<MovingSpawn>();

		base.Initialize();
	}

	protected override void Update()
	{
		base.Update();
		if (isInitialized && Spawn != null)
			SimpleSpawnMasterController.UpdateLifetime(Spawn);
	}
}
