/// <summary>
/// A player's membership of a guild: the guild and the rank held in it. A value type, so a
/// manager's field holds a usable member without being created.
/// </summary>
public struct GuildMember
{
	public enum Rank
	{
		Member,
		Leader
	}

	public Guild guild;
	public Rank rank;
}
