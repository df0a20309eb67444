/// <summary>
/// Codes naming music events; the sole member is the menu theme.
/// </summary>
public enum MusicAudioEventCode
{
	MENU_THEME
}
