using Assets._Controllable.BasicEntity;

namespace Assets._Controllable.Base
{
	/// <summary>
	/// A team's main building, an entity of type Base.
	/// </summary>
	public class Base : Entity, IBaseControllable
	{
		public override void Awake()
		{
			base.Awake();

			EntityType = EType.Base;
		}
	}
}
