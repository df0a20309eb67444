/*
 * Drives loading of a match from map load to the start signal. EnterLogic loads the map, and
 * EnterGUI shows the loading screen and builds the game layout. When the map has loaded, players
 * are initialised, and WaitForMap waits until every registered object has finished and the layout
 * exists. It then waits for the other clients, or for a time limit, and the game master or a
 * single-player client starts the game. Running alongside, EndGameCheck and OnDisconnect can cut
 * loading short with a dialog. While they do, loadingfailed keeps the loading screen up.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Linq;
using Assets._Client;
using Assets._Controllable._Initializer;
using Assets._Debug;
using Assets._Manager;
using Assets._Network;
using Assets._Network.Codes;
using Assets._Quality;
using Assets.maps;
using _GUI._Daikon.Popup;
using _GUI._Daikon.Screen;
using _GUI._Daikon.Core;

using System.Collections.Generic;

public class LoadingGameState : GameState
{
    /// <summary>
    /// True from the moment the game layout is requested until its created event arrives.
    /// WaitForMap will not finish while it is set.
    /// </summary>
    private bool isWaitingForGameLayout;

    /// <summary>
    /// Set when a dialog has ended loading, so ExitGUI leaves the loading screen under that dialog
    /// instead of hiding it.
    /// </summary>
    private bool loadingfailed = false;

    /// <summary>
    /// Together with LoadingObjects2 this works as a two-deep count. A second registration of the
    /// same object goes to the second set, so it must be removed twice before loading can finish.
    /// </summary>
    private HashSet<UnityEngine.Object> LoadingObjects		= new HashSet<UnityEngine.Object> ();
    private HashSet<UnityEngine.Object> LoadingObjects2		= new HashSet<UnityEngine.Object> ();

    public LoadingGameState ()
    {
    }

    public override void EnterLogic ()
    {
        // Cleared before anything else, because the same state object is entered again for later
        // matches.
        loadingfailed = false;
        base.EnterLogic ();

        if (NetworkManager.IsGameMaster) {
            // A failure to report the match start is only logged, so map loading still goes ahead.
            try {
                ServiceManager.instance.StartMatch();
            } catch(System.Exception e) {
                DebugManager.LogError(e.ToString(), this);
            }
        }

        MemoryManager.ClearBeforeLoadingGame();

        MapManager.instance.LoadMap (MapName);
        NetworkManager.instance.DisconnectCallback += OnDisconnect;
    }

    private string MapName {
        get {
            // A single-player game uses the map picked in the GUI, if any. Every other case uses
            // the current room's map asset.
            if (!NetworkManager.instance.isMultiplayer && !string.IsNullOrEmpty(PersistentSingleton<GUIManager>.instance.SelectedMap)) {
                return PersistentSingleton<GUIManager>.instance.SelectedMap;
            }
            else {
                return NetworkManager.instance.CurrentRoom.mapAsset;
            }
        }
    }

    /// <summary>
    /// We come from here before exiting the LoadingGameState
    /// </summary>
    public override void ExitLogic ()
    {
        base.ExitLogic ();

        // The disconnect handler was attached in EnterLogic, so it is detached here. The check
        // skips this when NetworkManager has already been destroyed.
        if(NetworkManager.instance)
            NetworkManager.instance.DisconnectCallback -= OnDisconnect;
    }

    /// <summary>
    /// Show the LoadingScreen and create the game layout
    /// </summary>
    public override void EnterGUI ()
    {
        base.EnterGUI ();

        UILoadingScreen.instance.Show (UILoadingScreen.LoadingType.LoadingGame);
        UILoadingScreen.instance.SetPlayers (PlayerManager.instance.PlayersInRoomOnStart);
        string locKey = MapManager.instance.GetMapFromScene(MapName).localizationKey;
        string text = LanguageManager.GetLocalizedString(locKey); ;
        UILoadingScreen.instance.SetLoadingTargetName(text);

        // Starts a coroutine that, one frame later, destroys the current layout and recomputes
        // quality settings.
        StartCoroutine (AfterFrameUpdate());

        // The flag is raised before CreateGameLayout is called, so a created event raised during
        // that call still clears it.
        isWaitingForGameLayout = true;
        PersistentSingleton<LayoutManager>.instance.CreateGameLayout(PersistentSingleton<LayoutManager>.instance.CurrentLayoutType);

        // Only multiplayer games are watched for cancellation or a load timeout.
        if (NetworkManager.instance.isMultiplayer)
        {
            StartCoroutine (EndGameCheck());
        }
    }

    private IEnumerator AfterFrameUpdate()
    {
        yield return null;
        PersistentSingleton<LayoutManager>.instance.DestroyCurrentLayout();
        QualityManager.instance.ReComputeQuality();
    }

    /// <summary>
    /// We come from here after exiting the LoadingGameState
    /// </summary>
    public override void ExitGUI ()
    {
        base.ExitGUI ();

        if(loadingfailed)
            return;

        UILoadingScreen.instance.Hide ();
    }

    protected override void RegisterLogicEvents ()
    {
        MapManager.instance.onLoadMapFinished += OnLoadMapFinished;
    }

    protected override void UnregisterLogicEvents ()
    {
        if (MapManager.instance) {
            MapManager.instance.onLoadMapFinished		-= OnLoadMapFinished;
        }
    }

    protected override void RegisterGUIEvents ()
    {
        PersistentSingleton<LayoutManager>.instance.onGameLayoutCreatedEvent			+= OnGameLayoutCreated;
    }

    protected override void UnregisterGUIEvents ()
    {
        if (PersistentSingleton<LayoutManager>.instance) {
            PersistentSingleton<LayoutManager>.instance.onGameLayoutCreatedEvent			-= OnGameLayoutCreated;
        }
    }

    //LOGIC

    /// <summary>
    /// Called when the map scene has finished loading
    /// </summary>
    private void OnLoadMapFinished ()
    {
        // If a PreInitializer exists, player setup waits for its all-initialized event. Otherwise
        // it runs at once.
        if(PreInitializer.instance)
        {
            PreInitializer.instance.OnAllInitialized += OnAllInitialized;
        }
        else
        {
            OnAllInitialized();
        }
    }

    /// <summary>
    /// Initialize players and wait for the map
    /// </summary>
    private void OnAllInitialized()
    {
        // avatars
        PlayerManager.instance.Initialize ();

        // go to in game state, will be ready when we have waited for all objects
        StartCoroutine (WaitForMap ());

    }

    public void OnGameLayoutCreated()
    {
        isWaitingForGameLayout = false;
        // Reports loading progress as 0.4 once the layout exists. WaitForMap later sets it to 1.
        NetworkManager.instance.LoadingProgress = 0.4f;
    }

    /// <summary>
    /// When game loading, we're awaiting for various of entities before starting
    /// </summary>
    public void AddMeToWaitingList (UnityEngine.Object entity)
    {
        // HashSet.Add returns false for a duplicate. Example: adding A twice leaves A in both
        // sets, and a third add changes nothing.
        if (!LoadingObjects.Add (entity)) {
            LoadingObjects2.Add (entity);
        }
    }

    /// <summary>
    /// Remove the selected entity from the waiting list.
    /// </summary>
    public void RemovedMeFromWaitingList (UnityEngine.Object entity)
    {
        // Removal empties the first set before the second. Example: with A in both sets, the first
        // removal takes it out of LoadingObjects and the second out of LoadingObjects2.
        if (!LoadingObjects.Remove (entity)) {
            LoadingObjects2.Remove (entity);
        }
    }

    /// <summary>
    /// Wait for every required object to be registered.
    /// </summary>
    private IEnumerator WaitForMap ()
    {
        // Polls every frame until both waiting sets are empty and the game layout has been
        // created.
        while (LoadingObjects.Count != 0 || LoadingObjects2.Count != 0 || isWaitingForGameLayout)
            yield return 0;
        NetworkManager.instance.LoadingProgress = 1;

        Assets.game.GameManager.instance.IsGameReadyToReceiveData = true;
        PlayerManager.instance.CallOnLocalHeroSet();

        DebugManager.Log ("My game loaded: " + RoomLobbyLogic.TimeSinceLoadStarted, null, null, LogType.Log);
        // A reconnecting client only tells the room it is back and stops here. It never sends the
        // start signal.
        if (NetworkManager.instance.reconnecting)
        {
            NetworkManager.instance.SendPlayerReconnectEvent();
            yield break;
        }

        if (NetworkManager.instance.isMultiplayer)
        {
            // wait for all clients to be ready and warn master
            while (!NetworkManager.instance.IsCurrentRoomLoaded ()) {
                // Gives up waiting for the other clients once TimeSinceLoadStarted passes 50, logs
                // who is still loading, and goes on as if all were ready.
                if (RoomLobbyLogic.TimeSinceLoadStarted > 50f) {

                    DebugManager.Log ("Still loading: " + string.Join(" ", NetworkManager.instance.PlayersStillLoadingGame().Select(s=>s.Name).ToArray()), null, null, LogType.Log);
                    break;
                }
                yield return 0;
            }

            DebugManager.Log ("All players loaded: " + RoomLobbyLogic.TimeSinceLoadStarted, null, null, LogType.Log);

            // master client sends start signal
            if (NetworkManager.IsGameMaster)
            {
                // Make sure before starting game, we wait an extra frame or we might be missing confirmation packets
                yield return 0;
                // we start the game !
                Assets.game.GameManager.instance.StartGameForAll ();
            }
        }
        else
        {
            // make sure stuff is initialize before start
            yield return 0;
            // In single player this client starts the game itself, one frame after setup.
            Assets.game.GameManager.instance.StartGameForAll ();
        }
    }

    /// <summary>
    /// Check periodically if the game has been canceled
    /// </summary>
    private IEnumerator EndGameCheck()
    {
        while (true)
        {
            // The checks run every two seconds of game time.
            yield return new WaitForSeconds (2);

            // Leaving the room ends the watch quietly, with no dialog.
            if(!NetworkManager.instance.lobby.IsInRoom)
            {
                yield break;
            }
            else if (NetworkManager.instance.CurrentRoom.GameHasEnded)
            {
                loadingfailed = true;
                PrefsKeys.RemoveReconnectData();
                UIDialog.OnButtonClick[] delegates = new UIDialog.OnButtonClick[] {
                    Assets.game.GameManager.instance.QuitGame,
                };
                UIPopup.instance.Show (UIPopup.PopupType.GAME_ENDED, delegates);
                yield break;
            }

            // Once TimeSinceLoadStarted passes 140, loading is abandoned and a disconnect dialog
            // offers only to quit the game.
            if (RoomLobbyLogic.TimeSinceLoadStarted > 140) {
                loadingfailed = true;
                UIDialog.OnButtonClick[] delegates = new UIDialog.OnButtonClick[] {
                    Assets.game.GameManager.instance.QuitGame,
                };
                UIPopup.instance.Show (UIPopup.PopupType.DISCONNECTED, delegates);
                yield break;
            }

        }
    }

    private void OnDisconnect (Errors cause)
    {
        UIDialog.OnButtonClick[] delegates = new UIDialog.OnButtonClick[] {
                    Assets.game.GameManager.instance.QuitGame,
                };

        // Only a network error or a vanished room interrupts loading. Other causes are ignored
        // here.
        switch (cause) {
        case Errors.NetworkError:
            loadingfailed = true;
            UIPopup.instance.Show (UIPopup.PopupType.DISCONNECTED, delegates);
            break;
        case Errors.RoomDoesNotExist:
            loadingfailed = true;
            PrefsKeys.RemoveReconnectData();
            UIPopup.instance.Show (UIPopup.PopupType.GAME_ENDED, delegates);
            break;
        default:
            break;
        }
    }

    /// <summary>
    /// Unity calls this when the app is paused or resumed. In multiplayer the background-service
    /// flag is turned off while paused and back on when resumed.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        if (NetworkManager.instance != null && NetworkManager.instance.isMultiplayer)
        {
            NetworkManager.IsBackgroundServiceRunning = !pauseStatus;
        }
    }
}
