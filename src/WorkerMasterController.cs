/*
 * Controls a worker as a mover. In multiplayer it wraps the Worker component in a MoverSender, and
 * it returns that same object as mover, attacker and entity.
 */
using Assets._AI.Controller.BasicEntity;
using Assets._Controllable.BasicEntity;
using Assets._Network.Sender.BasicEntity;


class WorkerMasterController: MoverMasterController {
	public WorkerMasterController() { }


	protected IMoverControllable Worker { get; set; }
	public override void Initialize() {
		this.Worker = Singleton<NetworkManager>.instance.isMultiplayer?
			new MoverSender(this.GetEntityComponent<Worker>()) :
			(IMoverControllable)this.GetEntityComponent<Worker>();

		base.Initialize();
	}


	/// <summary>
	/// All three overrides read Worker, so they return null until Initialize has run.
	/// </summary>
	protected override IMoverControllable Mover {
		get { return this.Worker; }
	}
	protected override IAttackerControllable Attacker {
		get { return this.Worker; }
	}
	public override IEntityControllable Entity {
		get { return this.Worker; }
	}
}
