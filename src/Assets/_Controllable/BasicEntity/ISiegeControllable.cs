/*
 * An attacker with a siege skill it can aim at a position.
 */
using UnityEngine;

namespace Assets._Controllable.BasicEntity
{
	public interface ISiegeControllable : IAttackerControllable
	{
		Skill SiegeSkill { get; }
		void UseSkill(Vector3 pos);
	}
}
