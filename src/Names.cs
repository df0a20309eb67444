using Assets._Others.Names;

/// <summary>
/// Names for bots: botNames for bots that show as bots, playerNames for bots that fill player
/// slots in the lobby.
/// </summary>
public static class Names
{
	public static readonly NameList botNames = new NameList(
		"Aldric", "Brenna", "Cedric", "Dagna", "Edwin", "Freya", "Gorm", "Hilda",
		"Ivar", "Jorun", "Kael", "Liska", "Marek", "Nessa", "Oskar", "Petra");

	public static readonly NameList playerNames = new NameList(
		"DarkRaven", "IronFist", "Shadowblade", "NightOwl", "StormBorn", "Wolfheart", "FrostBite",
		"RedFalcon", "SilverFang", "GrimReaper", "LoneRider", "Blackthorn", "Firebrand", "Stonewall",
		"QuickSilver", "Nightshade", "Thunderclap", "Wildcard", "Ashen", "Ravenclaw");
}
