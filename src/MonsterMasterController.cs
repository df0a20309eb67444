using Assets._Controllable.BasicEntity;
using Assets._Network.Sender.BasicEntity;

/// <summary>
/// Master rules of a neutral monster: it picks no fights, answers whoever hits it, and goes back
/// to its place when its target leads it further than leashRange from there.
/// </summary>
public class MonsterMasterController : MoverMasterController
{
	public float leashRange = 12f;

	public override IEntityControllable Entity
	{
		get { return Monster; }
	}

	protected override IAttackerControllable Attacker
	{
		get { return Monster; }
	}

	protected override IMoverControllable Mover
	{
		get { return Monster; }
	}

	protected IMoverControllable Monster { get; set; }

	public override void Initialize()
	{
		Monster = Singleton<NetworkManager>.instance.isMultiplayer ?
			new MoverSender(GetEntityComponent<Monster>()) :
			(IMoverControllable)GetEntityComponent<Monster>();

		base.Initialize();
	}

	protected override bool CanAutoTarget()
	{
		return false;
	}

	protected override void UpdateTarget()
	{
		base.UpdateTarget();
		if (Monster.AttackTarget != null && !Monster.AttackTarget.HasInRange(Monster.SpawnPoint, leashRange))
			Monster.MoveTargetPosition = Monster.SpawnPoint;
	}
}
