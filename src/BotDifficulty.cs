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
	/// Seconds between two decisions: 1 for easy, 0.5 for medium, 0.25 for hard bots.
	/// </summary>
	public float TickDuration
	{
		get
		{
			switch (DifficultyLevel)
			{
				case DiffLvl.Easy:
					return 1f;
				case DiffLvl.Hard:
					return 0.25f;
				default:
					return 0.5f;
			}
		}
	}
}
