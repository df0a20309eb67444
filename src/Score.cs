/// <summary>
/// A hero's kills, deaths and assists in the current match. modified tells the network sender
/// that the score changed since it was last sent.
/// </summary>
public class Score
{
	private int kills;
	private int deaths;
	private int assists;

	public bool modified;

	public int Kills
	{
		get { return kills; }
		set { kills = value; modified = true; }
	}

	public int Deaths
	{
		get { return deaths; }
		set { deaths = value; modified = true; }
	}

	public int Assists
	{
		get { return assists; }
		set { assists = value; modified = true; }
	}

	public override string ToString()
	{
		return kills + "/" + deaths + "/" + assists;
	}
}
