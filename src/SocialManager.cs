using Assets._Manager;
using Galmetec.ServerEngine.Client.Model;
using UnityEngine;
using _GUI._Daikon.Popup;

/// <summary>
/// The device's sign-in service (Game Center on iOS, Google Play games on Android) through
/// Unity's Social API: sign-in, leaderboards and achievements. While nobody is signed in,
/// IsLoggedIn is false and UserID is null, and the game logs in by device id.
/// </summary>
public class SocialManager : PersistentSingleton<SocialManager>
{
    bool signingIn;

    public SocialPlatform CurrentPlatform
    {
        get
        {
            switch (Application.platform)
            {
                case RuntimePlatform.IPhonePlayer:
                    return SocialPlatform.GameCenter;
                case RuntimePlatform.Android:
                    return SocialPlatform.GooglePlayGameServices;
                default:
                    return SocialPlatform.None;
            }
        }
    }

    public bool IsLoggedIn
    {
        get { return Social.localUser.authenticated; }
    }

    /// <summary>The signed-in player's id on the platform; null while nobody is signed in.</summary>
    public string UserID
    {
        get { return IsLoggedIn ? Social.localUser.id : null; }
    }

    /// <summary>
    /// Starts the sign-in. When it ends, a ConnectingDB state still waiting for its first login
    /// goes on with the device-id check (signed in or not); elsewhere a failed sign-in on Google
    /// Play games is reported to the player.
    /// </summary>
    public void Login()
    {
        if (signingIn)
            return;
        signingIn = true;
        Social.localUser.Authenticate(OnAuthenticated);
    }

    void OnAuthenticated(bool success)
    {
        signingIn = false;
        Debug.Log("Social sign-in " + (success ? "succeeded" : "failed") + " (" + CurrentPlatform + ")");

        if (!PlayerAccount.IsLoggedIn && ConnectingDBState.instance != null
            && GameStateManager.Current != null && GameStateManager.Current.Type == GameStateType.ConnectingDB)
        {
            ConnectingDBState.instance.CheckIfUserUUIDExists();
            return;
        }

        if (!success && CurrentPlatform == SocialPlatform.GooglePlayGameServices)
        {
            UIPopup.instance.ShowCustom(UIDialog.DialogType.OK, new UIDialog.OnButtonClick[] { null },
                LanguageManager.GetLocalizedString(LocalizationKey.GOOGLEPLAYSERV_LOGIN_FAIL), false);
        }
    }

    public void SetUserSocialID(string socialId)
    {
        PlayerAccount.PlayerSocialID = socialId;
    }

    /// <summary>
    /// True when the logged-in account is already linked to another id of this platform. The
    /// player is told, and the game goes on with the account, which keeps its own link.
    /// </summary>
    public bool IsSocialIDConflicting(string socialId)
    {
        User user = ServiceManager.User;
        if (user == null || string.IsNullOrEmpty(socialId))
            return false;

        string linked = null;
        if (CurrentPlatform == SocialPlatform.GameCenter)
            linked = user.GameCenterId;
        else if (CurrentPlatform == SocialPlatform.GooglePlayGameServices)
            linked = user.GooglePlayId;

        if (string.IsNullOrEmpty(linked) || linked == socialId)
            return false;

        UIPopup.instance.ShowCustom(UIDialog.DialogType.OK, new UIDialog.OnButtonClick[] { OnConflictOK },
            LanguageManager.GetLocalizedString(LocalizationKey.POPUP_GAMECENTER_ACCOUNT_CONFLICT), true);
        return true;
    }

    void OnConflictOK()
    {
        if (ConnectingDBState.instance != null)
            ConnectingDBState.instance.StartCoroutine(ConnectingDBState.instance.RetrievePlayerAccount());
    }

    public void ReportScore(LeaderboardType leaderboard, long score)
    {
        if (!IsLoggedIn)
            return;
        Social.ReportScore(score, leaderboard.ToString(), delegate(bool success)
        {
            if (!success)
                Debug.LogWarning("Score not reported to " + leaderboard);
        });
    }

    /// <summary>
    /// The achievements count their steps (a win each); the count done so far is the progress
    /// sent. Nothing is sent while nobody is signed in.
    /// </summary>
    public void ReportProgress(string achievementId, int steps)
    {
        if (!IsLoggedIn)
            return;
        Social.ReportProgress(achievementId, steps, delegate(bool success)
        {
            if (!success)
                Debug.LogWarning("Progress not reported to " + achievementId);
        });
    }

    public void ShowAchievementsUI()
    {
        if (IsLoggedIn)
            Social.ShowAchievementsUI();
    }

    public void ShowLeaderboardsUI()
    {
        if (IsLoggedIn)
            Social.ShowLeaderboardUI();
    }

    /// <summary>
    /// Asks once (at account level 2) whether to sign in to the platform's service; yes starts
    /// the sign-in. Without a platform nothing is asked.
    /// </summary>
    public void ShowOnLevelUpLoginPopup()
    {
        if (CurrentPlatform == SocialPlatform.None)
            return;
        PlayerAccount.ShowPopupLevelUp = false;
        LocalizationKey text = CurrentPlatform == SocialPlatform.GameCenter
            ? LocalizationKey.POPUP_GAMECENTER_LOGIN_LEVELUP
            : LocalizationKey.POPUP_GAMESERVICES_LOGIN_LEVELUP;
        UIPopup.instance.ShowCustom(UIDialog.DialogType.YES_NO, new UIDialog.OnButtonClick[] { OnLevelUpLoginYes, null },
            LanguageManager.GetLocalizedString(text), false);
    }

    void OnLevelUpLoginYes()
    {
        PlayerAccount.UseSocial = true;
        Login();
    }

    /// <summary>
    /// The rating prompt belongs to the platform's store; without a platform there is none.
    /// </summary>
    public void ShowRateAppPopup()
    {
        if (CurrentPlatform == SocialPlatform.None)
            return;
        Debug.Log("Rate app prompt: " + CurrentPlatform);
    }
}
