// The GUI sound codes of the audio setup, here because the GUI library's controls name them.
public enum GUIAudioEventCode
{
	BUTTON_TAP,
	BUTTON_SELECT,
	BUTTON_DENY,
	MESSAGE,
	GAME_VICTORY,
	GAME_DEFEAT,
	HERO_LEVELUP,
	HERO_RESURRECT,
	SKILL_LEVELUP,
	ITEM_PICKUP,
	ITEM_DROP,
	SALVAGE_ITEM,
	PROFICIENCY_UPGRADE,
	REWARDS_APPEAR
}
