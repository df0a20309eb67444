using UnityEngine;

/// <summary>
/// How well a bot plays: harder bots decide more often.
/// </summary>
public class BotDifficulty
{
	public enum DiffLvl
	{
		Easy,
		Medium,
		Hard
	}

	public DiffLvl DifficultyLevel = DiffLvl.Medium;

	/// <summary>
	/// Seconds between two decisions: BotManager's easiest tick for easy bots, its hardest tick for
	/// hard ones and halfway between them for the others.
	/// </summary>
	public float TickDuration
	{
		get { return Mathf.Lerp(BotManager.instance.easiestBotTickDuration, BotManager.instance.hardestBotTickDuratoin, (int)DifficultyLevel / 2f); }
	}

	/// <summary>
	/// A bot's level in the room (0 to 1; BotManager gives easy bots 0, medium 0.5 and hard 1) as a
	/// difficulty: below a third easy, from two thirds hard.
	/// </summary>
	public static DiffLvl FromLevel(float level)
	{
		if (level < 1f / 3f)
			return DiffLvl.Easy;
		return level < 2f / 3f ? DiffLvl.Medium : DiffLvl.Hard;
	}
}
