/// <summary>
/// Where a skill description is shown: in a tooltip in the game or in the lobby menus.
/// </summary>
public enum OutGameDisplayType
{
	Tooltip,
	Lobby
}
