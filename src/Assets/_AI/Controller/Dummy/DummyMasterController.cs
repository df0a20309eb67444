using Assets._Controllable.BasicEntity;

namespace Assets._AI.Controller.Dummy
{
	/// <summary>
	/// Master rules of a training dummy: it takes hits and boosts like any unit but never looks
	/// for a target of its own.
	/// </summary>
	public class DummyMasterController : MoverMasterController
	{
		private Assets._Controllable.BasicEntity.Mover dummy;

		public override IEntityControllable Entity
		{
			get { return dummy; }
		}

		protected override IAttackerControllable Attacker
		{
			get { return dummy; }
		}

		protected override IMoverControllable Mover
		{
			get { return dummy; }
		}

		public override void Initialize()
		{
			dummy = GetEntityComponent<Assets._Controllable.BasicEntity.Mover>();
			base.Initialize();
		}

		protected override bool CanAutoTarget()
		{
			return false;
		}
	}
}
