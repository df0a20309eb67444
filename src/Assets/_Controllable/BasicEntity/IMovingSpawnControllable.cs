/*
 * A spawn that can also move, with one skill of its own.
 */
namespace Assets._Controllable.BasicEntity
{
	public interface IMovingSpawnControllable : ISpawnControllable, IMoverControllable
	{
		Skill Skill { get; }
	}
}
