/*
 * A spawn that can also attack, with one skill to use.
 */
namespace Assets._Controllable.BasicEntity
{
	public interface IAttackingSpawnControllable : ISpawnControllable, IAttackerControllable
	{
		Skill Skill { get; }
		void UseSkill();
	}
}
