using Assets._Controllable.BasicEntity;

/// <summary>
/// Master rules of a team's commander: it holds its place and fights the enemies that come within
/// its reach; it can be hurt once one of its towers has fallen.
/// </summary>
public class CommanderMasterController : MoverMasterController
{
	public override IEntityControllable Entity
	{
		get { return Commander; }
	}

	protected override IAttackerControllable Attacker
	{
		get { return Commander; }
	}

	protected override IMoverControllable Mover
	{
		get { return Commander; }
	}

	protected ICommanderControllable Commander { get; set; }

	protected override float AutoTargetRange
	{
		get { return Commander.AttackRange; }
	}

	protected override UnityEngine.Vector3 WalkTarget
	{
		get { return Commander.StartPosition; }
	}

	public override void Initialize()
	{
		Commander = Singleton<NetworkManager>.instance.isMultiplayer ?
			new CommanderSender(GetEntityComponent<Commander>()) :
			(ICommanderControllable)GetEntityComponent<Commander>();

		base.Initialize();
	}
}
