/*
 * Invite states stored as an int: Pending is 0, Accepted is 1 and Rejected is 2.
 */
namespace Assets._Network {
	public enum MatchmakingInviteState : int
	{
		Pending,
		Accepted,
		Rejected
	}
}
