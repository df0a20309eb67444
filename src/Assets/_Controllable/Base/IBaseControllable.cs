using Assets._Controllable.BasicEntity;

namespace Assets._Controllable.Base
{
	/// <summary>
	/// A team's main building; the game ends when it falls.
	/// </summary>
	public interface IBaseControllable : IEntityControllable
	{
	}
}
