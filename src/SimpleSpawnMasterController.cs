using Assets._Controllable.BasicEntity;
using UnityEngine;

/// <summary>
/// Master rules of a spawn that neither fights nor moves (a wall, a shield): a self-destructing
/// spawn dies when its lifetime is over, and a dead one goes back to its pool once its body has
/// been hidden.
/// </summary>
public class SimpleSpawnMasterController : EntityMasterController
{
	public override IEntityControllable Entity
	{
		get { return Spawn; }
	}

	protected ISpawnControllable Spawn { get; set; }

	public override void Initialize()
	{
		Spawn = Singleton<NetworkManager>.instance.isMultiplayer ?
			new SimpleSpawnSender(GetEntityComponent<SimpleSpawn>()) :
			(ISpawnControllable)GetEntityComponent<SimpleSpawn>();

		base.Initialize();
	}

	protected override void Update()
	{
		base.Update();
		if (isInitialized && Spawn != null)
			UpdateLifetime(Spawn);
	}

	/// <summary>
	/// Ends a self-destructing spawn whose lifetime is over, and puts a spawn dead for longer than
	/// its body shows back into its pool.
	/// </summary>
	public static void UpdateLifetime(ISpawnControllable spawn)
	{
		if (spawn.IsAlive)
		{
			if (spawn.IsSelfDestruct && spawn.LifeTimeLeft <= 0)
			{
				spawn.State = EntityState.Dead;
				spawn.LocalEntity.FireOnDeath();
			}
		}
		else if (spawn.LocalEntity.Inited && Time.time - spawn.LastStateChangeTime > spawn.LocalEntity.deadHidingEnd)
		{
			spawn.LocalEntity.Pop();
		}
	}
}
