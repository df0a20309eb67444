/*
 * Looks up GUI, music and announcer AudioEvents by code in inspector-filled arrays. For button tap
 * and select callbacks, it resolves the control's chosen GUI sound and passes it to
 * AudioManager.PlayGUI.
 */
using UnityEngine;
using Assets.maps;
using AudioSystem;

public class AudioEvents : MonoBehaviour
{
	//SFX EVENTS
	[System.Serializable]
	public class GUIEvent
	{
		public GUIAudioEventCode audioCode;
		public AudioEvent audioEvent;
	}

	[System.Serializable]
	public class MusicEvent
	{
		public MusicAudioEventCode audioCode;
		public AudioEvent audioEvent;
		public string mapName;
	}

	[System.Serializable]
	public class AnnouncerEvent
	{
		public AnnouncerAudioEventCode audioCode;
		public AudioEvent audioEvent;
	}

	public GUIEvent[] eventsGUI;
	public MusicEvent[] eventsMusic;
	public AnnouncerEvent[] eventsAnnouncer;

	public AudioEvent GetGUIAudioEvent(GUIAudioEventCode code)
	{
		// Linear scan that returns the first entry with the code, or null when none matches.
		foreach(GUIEvent ge in eventsGUI)
		{
			if(ge.audioCode == code)
				return ge.audioEvent;
		}

		return null;
	}

	public AudioEvent GetMusicAudioEvent(MusicAudioEventCode code)
	{
		AudioEvent aeToReturn = null;
		// Keeps the last entry with a matching code and no map name or the loaded map's name, but scanning stops at the first entry named
		// for the loaded map. For [A, A for mapX], mapX returns the second. Entries after the
		// first mapX entry are never checked.
		foreach(MusicEvent me in eventsMusic)
		{
			if(me.audioCode == code && (string.IsNullOrEmpty(me.mapName) || (MapManager.instance != null && MapManager.instance.LastLoadedMap != null && MapManager.instance.LastLoadedMap.mapName == me.mapName)))
				aeToReturn = me.audioEvent;

			// The stop test ignores the code: for [A for mapX, B with no map], asking for B on
			// mapX breaks at the first entry and returns null.
			if(!string.IsNullOrEmpty(me.mapName) && MapManager.instance != null && MapManager.instance.LastLoadedMap != null && MapManager.instance.LastLoadedMap.mapName == me.mapName)
				break;
		}

		return aeToReturn;
	}

	public AudioEvent GetAnnouncerAudioEvent(AnnouncerAudioEventCode code)
	{
		// Same first-match rule as GetGUIAudioEvent, with null when nothing matches.
		foreach(AnnouncerEvent ae in eventsAnnouncer)
		{
			if(ae.audioCode == code)
				return ae.audioEvent;
		}
		
		return null;
	}
		
	public void OnButtonTapped(dfControl control, dfMouseEventArgs mouseEvent)
	{
		PlayGUIAudioEvent(control.TapAudioEvent, control.TapAudioEventCode, control.TapAudioEventType, GUIAudioEventCode.BUTTON_TAP);
	}

	public void OnButtonSelected(dfControl control, dfMouseEventArgs mouseEvent)
	{
		// Only the Default type differs from tapping; custom codes and custom files still come
		// from the control's tap settings.
		PlayGUIAudioEvent(control.TapAudioEvent, control.TapAudioEventCode, control.TapAudioEventType, GUIAudioEventCode.BUTTON_SELECT);
	}

	void PlayGUIAudioEvent(AudioEvent guiAudioEvent, GUIAudioEventCode guiAudioEventCode, GUIAudioEventType guiAudioEventType, GUIAudioEventCode defaultGUIAudioEventCode)
	{
		AudioEvent ae = null;
		// A type not listed below leaves ae null, so nothing plays.
		switch(guiAudioEventType)
		{
			case GUIAudioEventType.Default:
				ae = GetGUIAudioEvent(defaultGUIAudioEventCode);
				break;

			case GUIAudioEventType.Custom:
				ae = GetGUIAudioEvent(guiAudioEventCode);
				break;

			case GUIAudioEventType.CustomFile:
				ae = guiAudioEvent;
				break;
		}
		
		if (ae == null)
			return;
		
		AudioManager.instance.PlayGUI(ae);
	}
}
