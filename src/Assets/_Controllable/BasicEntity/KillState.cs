/*
 * Kill roles, with separate killer and assist values for minions and towers.
 */
namespace Assets._Controllable.BasicEntity
{
	public enum KillState
	{
		None,
		Killer,
		Assist,
		Victim,
		MinionKiller,
		MinionAssist,
		TowerKiller,
		TowerAssist
	}
}
