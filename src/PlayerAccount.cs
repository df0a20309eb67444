using System;
using UnityEngine;

/// <summary>
/// The local player's account on this device. The name, the device id, the social id and the
/// popup and social choices are kept in PlayerPrefs (PrefsKeys); the login, offline and recovery
/// states last for this run only.
/// </summary>
public static class PlayerAccount
{
    /// <summary>
    /// Raised when the player name is set to the name of the logged-in account (the name the
    /// backend holds, not one just typed in).
    /// </summary>
    public static event Action<string> OnPlayerNameSet;

    /// <summary>True once the game backend accepted a login in this run.</summary>
    public static bool IsLoggedIn { get; private set; }

    /// <summary>True once the player chose to play without the game backend.</summary>
    public static bool IsInOfflineMode { get; private set; }

    /// <summary>True while a lost login is being made again; ConnectingDBState clears it.</summary>
    public static bool IsRecovering { get; set; }

    public static void Login()
    {
        IsLoggedIn = true;
    }

    /// <summary>Ends the login of this run, e.g. after the server dropped the session.</summary>
    public static void Logout()
    {
        IsLoggedIn = false;
    }

    public static void SetOffline()
    {
        IsInOfflineMode = true;
    }

    /// <summary>Setting null or an empty name removes it.</summary>
    public static string PlayerName
    {
        get { return PlayerPrefs.GetString(PrefsKeys.PlayerName, string.Empty); }
        set
        {
            if (string.IsNullOrEmpty(value))
            {
                PlayerPrefs.DeleteKey(PrefsKeys.PlayerName);
                PlayerPrefs.Save();
                return;
            }
            PlayerPrefs.SetString(PrefsKeys.PlayerName, value);
            PlayerPrefs.Save();
            if (OnPlayerNameSet != null && IsLoggedIn && ServiceManager.User != null && value == ServiceManager.User.Username)
                OnPlayerNameSet(value);
        }
    }

    /// <summary>
    /// The id this device logs in with: made once, on first use, and kept. Setting it (null
    /// clears it, for accounts that log in by social id) replaces the kept value.
    /// </summary>
    public static string PlayerUUID
    {
        get
        {
            if (!PlayerPrefs.HasKey(PrefsKeys.UUID))
            {
                PlayerPrefs.SetString(PrefsKeys.UUID, Guid.NewGuid().ToString("N"));
                PlayerPrefs.Save();
            }
            return PlayerPrefs.GetString(PrefsKeys.UUID, string.Empty);
        }
        set
        {
            PlayerPrefs.SetString(PrefsKeys.UUID, value ?? string.Empty);
            PlayerPrefs.Save();
        }
    }

    /// <summary>The Game Center or Google Play games id linked to this device's account.</summary>
    public static string PlayerSocialID
    {
        get { return PlayerPrefs.GetString(PrefsKeys.SocialID, string.Empty); }
        set
        {
            PlayerPrefs.SetString(PrefsKeys.SocialID, value ?? string.Empty);
            PlayerPrefs.Save();
        }
    }

    /// <summary>True once the player asked for the sign-in service; off by default.</summary>
    public static bool UseSocial
    {
        get { return PlayerPrefs.GetInt(PrefsKeys.UseSocial, 0) == 1; }
        set { SetFlag(PrefsKeys.UseSocial, value); }
    }

    /// <summary>Whether the sign-in prompt at account level 2 may still be shown; on by default.</summary>
    public static bool ShowPopupLevelUp
    {
        get { return PlayerPrefs.GetInt(PrefsKeys.ShowPopupLevelUp, 1) == 1; }
        set { SetFlag(PrefsKeys.ShowPopupLevelUp, value); }
    }

    /// <summary>Whether the offline notice may still be shown; on by default.</summary>
    public static bool ShowPopupOffline
    {
        get { return PlayerPrefs.GetInt(PrefsKeys.ShowPopupOffline, 1) == 1; }
        set { SetFlag(PrefsKeys.ShowPopupOffline, value); }
    }

    static void SetFlag(string key, bool value)
    {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
        PlayerPrefs.Save();
    }
}
