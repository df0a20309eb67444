/// <summary>
/// Events the announcer plays a voice line for.
/// </summary>
public enum AnnouncerAudioEventCode
{
	VICTORY,
	DEFEAT,
	CONQUEST_LOCKED,
	CONQUEST_UNLOCKED
}
