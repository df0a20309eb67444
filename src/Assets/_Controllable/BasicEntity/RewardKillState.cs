/*
 * Reward shares; GetGivenGold and GetGivenExp each take one of these.
 */
namespace Assets._Controllable.BasicEntity
{
	public enum RewardKillState
	{
		Kill,
		Assist,
		Team
	}
}
