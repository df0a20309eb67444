/*
 * Prepares the menu screens and then sends the player to Login or MainMenu. If the menu layout is
 * missing, it shows the loading screen and builds the layout. Once the layout-created event
 * arrives, the room lobby packages start loading, and the next state is chosen by whether the
 * account is logged in, working offline, or neither. Every route waits in LoadingLobbydataPackages
 * until the packages report loaded before it changes state.
 */
using UnityEngine;
using System.Collections;
using Assets._Others.Tools;
using _GUI._Daikon.Popup;
using _GUI._Daikon.Screen;

public class LoadingMenuState : GameState
{
    public LoadingMenuState ()
    {
    }

    public override void EnterLogic ()
    {
        base.EnterLogic ();
    }

    public override void ExitLogic ()
    {
        base.ExitLogic ();
    }

    public override void EnterGUI ()
    {
        base.EnterGUI ();

        // Create all layout for all mode
        if (PersistentSingleton<GUIManager>.instance.MenuLayout == null)
        {
            UpdateManager.instance.CheckGameVersion();

            LayoutManager.DestroyUpdaterLayout();
            UILoadingScreen.instance.Show(UILoadingScreen.LoadingType.LoadingMenu);

            UILoadingScreen.instance.SetLoadingTargetName(string.Empty);

            // The current layout is torn down before the menu layout is built, so the two never
            // exist together.
            PersistentSingleton<LayoutManager>.instance.DestroyCurrentLayout();
            PersistentSingleton<LayoutManager>.instance.CreateMenuLayout(PersistentSingleton<LayoutManager>.instance.CurrentLayoutType);
        }
        else
        {
            // Layout already created
            // Used when going back from game to menu
            GameStateManager.GoToState(GameStateType.MainMenu);
        }
    }

    public override void ExitGUI ()
    {
        base.ExitGUI ();

        // The debug quality level is applied only when leaving for Login or MainMenu, and only
        // when the hiqlobby debug option is on.
        if (GameStateManager.incomingStateType == GameStateType.Login || GameStateManager.incomingStateType == GameStateType.MainMenu)
        {
            if (Assets._Debug.DebugManager.options[Assets._Debug.DebugOption.hiqlobby])
            {
                QualitySettings.SetQualityLevel(5);
            }
        }

        UILoadingScreen.instance.Hide();
    }

    protected override void RegisterLogicEvents ()
    {

    }

    protected override void UnregisterLogicEvents ()
    {

    }

    protected override void RegisterGUIEvents ()
    {
        PersistentSingleton<LayoutManager>.instance.onMenuLayoutCreatedEvent	+= OnMenuLayoutCreated;
    }

    protected override void UnregisterGUIEvents ()
    {
        if (PersistentSingleton<LayoutManager>.instance) {
            PersistentSingleton<LayoutManager>.instance.onMenuLayoutCreatedEvent	-= OnMenuLayoutCreated;
        }
    }

    public void OnMenuLayoutCreated ()
    {
        Debug.Log("Menu Layout Created");
        PersistentSingleton<GUIManager>.instance.StartLoadingRoomLobbyPackages();
        // Neither logged in nor holding an offline account: an online client goes to Login, and an
        // offline client is asked about offline play.
        if (!PlayerAccount.IsLoggedIn && !PlayerAccount.IsInOfflineMode)
        {
            if (!NetworkManager.isOfflineMode)
            {
                StartCoroutine(LoadingLobbydataPackages(() => GameStateManager.GoToState(GameStateType.Login)));
            }
            else
            {
                UILoadingScreen.instance.HidePreloader();
                // Without saved preferences offline play is refused, and the dialog's only button
                // quits the application.
                if (!GalmetecPrefs.CanEnterOfflineMode)
                {
                    UIDialog.OnButtonClick[] delegates = new UIDialog.OnButtonClick[] {
                        OnNoPrefsRefresh,
                    };

                    UIPopup.instance.Show (UIPopup.PopupType.NO_PREFS_FOR_ONLINE_PLAY, delegates);
                }
                else if(NetworkManager.isOfflineMode)
                {
                    UIDialog.OnButtonClick[] delegates = new UIDialog.OnButtonClick[] {
                        OnOfflineModeOK,
                    };

                    UIPopup.instance.Show (UIPopup.PopupType.OFFLINE_MODE, delegates);
                }
                else
                {
                    OnOfflineModeOK();
                }
            }
        }
        else
        {

            // An account that is logged in or already offline goes straight to MainMenu once the
            // packages are ready.
            StartCoroutine(LoadingLobbydataPackages(() => GameStateManager.GoToState(GameStateType.MainMenu)));
        }
    }

    public static bool CanLoadMain { get { return PersistentSingleton<GUIManager>.instance.RoomLobbyPackagesLoaded; } }
    private IEnumerator LoadingLobbydataPackages(System.Func<IGameState> methodToCall)
    {
        // Polls every 0.1 seconds. The state returned by methodToCall is discarded.
        while (!CanLoadMain) { yield return new WaitForSeconds(0.1f); }

        Debug.Log("RoomLobbyPackages loaded");
        methodToCall();
    }

    private void OnNoPrefsRefresh()
    {
        Application.Quit();
    }

    private void OnOfflineModeOK ()
    {
        // Marks the account as offline and builds the user profile before MainMenu is loaded.
        PlayerAccount.SetOffline();
        ServiceManager.instance.InitUserProfile();
        StartCoroutine(LoadingLobbydataPackages(() => GameStateManager.GoToState(GameStateType.MainMenu)));
    }

}
