/*
 * Names PlayerPrefs keys and keeps reconnect data, the last match id and read update messages in
 * them. SaveDataForReconnect and SaveMatchID write only when not reconnecting, not spectating and
 * not in DeathMatch. IsReplayAvailable checks that saved data belongs to the current player and is
 * under 1200 seconds old, then asks the server for the last match; the callback either requests a
 * reconnect or clears the data.
 */
using UnityEngine;

public class PrefsKeys {
	public const string
		PlayerName = "PlayerName",
		UUID = "UUID",
		PlayerPassword = "PlayerPassword",
		OfflineMode = "OfflineMode",
		CenteringMode = "CenteringMode",
		SocialID = "SocialID",
		UseSocial = "UseSocial",
		ShowPopupLevelUp = "ShowPopupLevelUp",
		ShowPopupOffline = "ShowPopupOffline",
		SetSlot = "SetSlot",
		Servers = "Servers",
		RoomName = "RoomName",
		GameServer = "GameServer",	
		LastStartGameTime = "LastStartGameTime",
		MatchID = "MatchID",
		LastMatchPlayerName = "LastMatchPlayerName",
		LastMatchHeroID = "LastHeroID",
		OfflineHash = "OfflineHash",
		UserProfile = "UserProfile",
		Inventory = "Inventory",
		CharacterRotation = "CharacterRotation",
		UpdateMessages = "UpdateMessages",
		GUIScale = "GUIScale",
		VolumeMusic = "VolumeMusic",
		VolumeSounds = "VolumeSounds",
		ForcedLanguage = "ForcedLanguage",
		TutorialShown = "TutorialShown",
		LanguagesAvailable = "LanguagesAvailable",
		InitData = "init_data";
	public static string ArmorSalvagePopup = "SalvagePopup";
	public static string SalvageInRewardsPopup = "SalvagePopup123";

	public static void SaveDataForReconnect ()
	{

		if (!Singleton<NetworkManager>.instance.reconnecting && !Singleton<NetworkManager>.instance.Spectator && Singleton<NetworkManager>.instance.CurrentRoom.mode != GameMode.DeathMatch) {
			PlayerPrefs.SetInt (LastMatchHeroID, Singleton<NetworkManager>.instance.LocalPlayer.HeroID);
			PlayerPrefs.SetString (RoomName, Singleton<NetworkManager>.instance.CurrentRoom.idName);
			PlayerPrefs.SetString (GameServer, Singleton<NetworkManager>.instance.photonInstance.GameServerAddress);
			// Records the current name so IsReplayAvailable can reject data saved under a
			// different player.
			PlayerPrefs.SetString (LastMatchPlayerName, PlayerPrefs.GetString (PlayerName));
			PlayerPrefs.SetInt (LastStartGameTime, Utilities.GetSeconds ());
		}
	}

	public static void SaveMatchID (long matchID)
	{
		if (!Singleton<NetworkManager>.instance.reconnecting && !Singleton<NetworkManager>.instance.Spectator && Singleton<NetworkManager>.instance.CurrentRoom.mode != GameMode.DeathMatch) {
			PlayerPrefs.SetString (PrefsKeys.MatchID, matchID.ToString ());
		}
	}

	public static bool IsReplayAvailable ()
	{
		if (PlayerPrefs.GetString (PlayerName) == PlayerPrefs.GetString (LastMatchPlayerName, string.Empty)) {
			if (PlayerPrefs.HasKey (RoomName)
				&& PlayerPrefs.HasKey (GameServer)
				&& PlayerPrefs.HasKey (LastStartGameTime)) {
				int lastStarttime = PlayerPrefs.GetInt (LastStartGameTime);
				// E.g. saved at 1000 s and now 2100 s gives 1100 < 1200, so the server is asked;
				// at 2300 s the data is ignored, though not deleted.
				if (Utilities.GetSeconds () - lastStarttime < 1200) {
					// True means only that the request was sent; the actual reconnect decision is
					// made in OnGetLastMatchCallback.
					ServiceManager.instance.GetLastUserMatch (OnGetLastMatchCallback);
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// A null result returns without touching the saved data.
	/// </summary>
	static void OnGetLastMatchCallback (object ob, Galmetec.ServerEngine.Client.Threading.AsyncTask task)
	{
		if (ob == null) {
			return;
		}
		var match = ob as Galmetec.ServerEngine.Client.Model.Match;
		// Only a match whose FinishedAt lies beyond the year 3000 leads to RequestReconnect; any
		// other match, or a result of another type, deletes the reconnect keys.
		if (match != null && match.FinishedAt > new System.DateTime (3000, 1, 1)) {
			MainMenuState.instance.RequestReconnect ();
		} else {
			RemoveReconnectData ();
		}
	}

	/// <summary>
	/// Deletes only the room, match and server keys, leaving hero, player name and start time;
	/// HasReconnectData turns false.
	/// </summary>
	public static void RemoveReconnectData ()
	{
		PlayerPrefs.DeleteKey (PrefsKeys.RoomName);
		PlayerPrefs.DeleteKey (PrefsKeys.MatchID);
		PlayerPrefs.DeleteKey (PrefsKeys.GameServer);
	}

	public static bool HasReconnectData {
		get {
			return PlayerPrefs.HasKey (RoomName)
				&& PlayerPrefs.HasKey (GameServer);
		}
	}

	/// <summary>
	/// Returns -1 when the key is missing, since an empty string fails to parse, or when the stored
	/// text is not a number.
	/// </summary>
	public static long GetLastmatchID ()
	{
		try {
			return long.Parse (PlayerPrefs.GetString (PrefsKeys.MatchID));
		} catch (System.Exception) {
			return -1;
		}
	}

	public static System.Collections.Generic.HashSet<string> GetAllDisplayedMessages ()
	{
		// Entries are kept as one string with a trailing ';' after each; RemoveEmptyEntries drops
		// the empty tail, so "a;b;" gives {a, b}.
		var result = PlayerPrefs.GetString (UpdateMessages, string.Empty).Split (new char[]{ ';' }, System.StringSplitOptions.RemoveEmptyEntries);
		return new System.Collections.Generic.HashSet<string> (result);
	}

	public static void MarkMessageRead (string ID)
	{
		var msgs = GetAllDisplayedMessages ();
		msgs.Add (ID);
		UpdateMasseges (msgs);
	}

	/// <summary>
	/// Overwrites the whole stored list; order follows the set's enumeration and every ID gets a
	/// trailing ';'.
	/// </summary>
	public static void UpdateMasseges (System.Collections.Generic.HashSet<string> msgs)
	{
		var builder = new System.Text.StringBuilder ();
		foreach (var item in msgs) {
			builder.Append (item).Append (";");
		}
        PlayerPrefs.SetString(UpdateMessages, builder.ToString());
	}
}
