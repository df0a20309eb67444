using Assets._Client;
using Assets._Controllable.Base;
using Assets._Controllable.BasicEntity;
using Assets._Network.Sender.Base;

/// <summary>
/// Master rules of a team's base: the entity master's hits, and its fall ends the game.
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

	/// <summary>
	/// A fallen base loses the game for its team: the other team wins.
	/// </summary>
	protected override void HandleDeath(IAttackerControllable attacker)
	{
		base.HandleDeath(attacker);
		Assets.game.GameManager.instance.ShowWinner(Base.EntityTeam == Team.West ? Team.East : Team.West);
	}
}
