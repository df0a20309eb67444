/*
 * Drives an unattended master instance. At Start it opens a per-process log file, reads
 * command-line options, and hooks game start, game end and state changes. Each time the state
 * becomes Login or MainMenu it creates a room on the next frame; a game end, an emptied room or a
 * load stuck for 300 s leads to CloseHeadless. CloseHeadless either retries room creation after a
 * connect error, restarts through GameManager.QuitGame with a fresh log, or quits the application
 * after enough games or a random lifetime. The closing and reconnecting flags keep overlapping
 * close and retry coroutines from running twice.
 */
using _GUI._Daikon.Menu.Play;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Xft;
using QuickgameData;
using Assets._Client;
using Assets._Network.Photon;
using Assets.maps;
using _GUI._Daikon;
using System;
using System.IO;
using Assets.game;
using Logging;

public class HeadlessMasterClient : MonoBehaviour {

    public static bool IsRunning=false;
    /// <summary>
    /// Set by the testbots argument; it keeps the empty-room checks from closing the server.
    /// </summary>
    public static bool TestBots = false;
    
    private static string logFilePath;
    public static HeadlessMasterClient instance;

    /// <summary>
    /// Time.time of the latest room-creation error; onError waits until 30 s have passed since
    /// then.
    /// </summary>
    private float lastErrorTime = 0;
    /// <summary>
    /// True while onError runs, so repeated errors only push its deadline back instead of starting
    /// another retry.
    /// </summary>
    private bool reconnecting;

    private const string directory = "C:\\MOBA_Logs\\";

    /// <summary>
    /// Set on a final close; later CloseHeadlessCorutine calls exit at once.
    /// </summary>
    private bool closing;


    private static int GamesPlayedOnThisInstance = 0;

    public static System.Guid gameServerGuid = System.Guid.Empty;
    public static string region = "LOCAL";
    private static float randomTimeExpiration;

    void Awake()
    {
        // Lifetime in Time.time seconds: the int overload of Random.Range returns 86400 to 92799,
        // about 24 to 25.8 hours.
        randomTimeExpiration = UnityEngine.Random.Range(86400, 92800);
    }

    /// <summary>
    /// Runs the program as the headless master: it reads its arguments, logs to its files, and
    /// each time the menus are reached (at the start and after each match) creates a room and
    /// waits there for its players as the room's game master.
    /// </summary>
    void Start()
    {
        instance = this;
        IsRunning = true;
        DontDestroyOnLoad(gameObject);
        InitLogs();
        ParseArguments(Environment.GetCommandLineArgs());
        Singleton<Assets.game.GameManager>.instance.onGameStartEvent += OnStartGameCallback;
        Singleton<Assets.game.GameManager>.instance.onGameEndEvent += OnEndGameCallback;
        PersistentSingleton<GameStateManager>.instance.onStateChanged += OnStateChange;
        // Reaching Login or MainMenu creates the next room.
        PersistentSingleton<GameStateManager>.instance.onStateChanged += state =>
        {
            if (state == GameStateType.Login || state == GameStateType.MainMenu)
            {
                StartCoroutine(CreateRoomNextFrame());
            }
        };
    }

    IEnumerator CreateRoomNextFrame()
    {
        yield return null;
        CreateRoom();
        // The master watches its match as spectators do, from the West side.
        Singleton<NetworkManager>.instance.LocalPlayer.Team = Team.West;
    }

    void OnStateChange(GameStateType obj)
    {
        if(obj == GameStateType.LoadingGame)
        {
            // Every entry into LoadingGame starts a 300 s watchdog.
            StartCoroutine(CheckLoadState());
        }
    }

    IEnumerator CheckLoadState()
    {
        yield return new WaitForSeconds(300);
        // Still loading after 300 s: the room is marked EndGame and given 2 s, then the server
        // closes.
        if (GameStateManager.Current.Type == GameStateType.LoadingGame)
        {
            Debug.LogError("LOADING ERROR");
            Singleton<NetworkManager>.instance.SetRoomProperty(RoomState.EndGame, "RoomState");
            yield return new WaitForSeconds(2);
            CloseHeadless();
        }
    }

    private void OnStartGameCallback()
    {
        // The frame cap scales with game speed: timeScale 1 gives 25 fps, and 2 gives 50.
        Application.targetFrameRate=(int) (Time.timeScale * 25);
        Singleton<NetworkManager>.instance.photonInstance.PlayerLeftEvent += OnPlayerLeftEvent;
        // A game that starts with no players in the room is closed at once, unless bots are being
        // tested.
        if (Singleton<NetworkManager>.instance.GetPlayersInRoom(false).Count<=0 && !TestBots)
        {
            CloseHeadless();
        }
    }

    private void OnEndGameCallback(Team team, float timeSinceStart)
    {
        CloseHeadless();
    }


    void OnPlayerLeftEvent(object sender, PlayerLeftJoinEventArgs e)
    {
        // Down to one player or none: after 30 s the server closes if the room is empty by then.
        if (Singleton<NetworkManager>.instance.GetPlayersInRoom(false).Count<=1 && !TestBots)
        {
            StartCoroutine(CloseHeadlessIfNoPlayers());
        }
    }

    private IEnumerator CloseHeadlessIfNoPlayers()
    {
        yield return new WaitForSeconds(30);
        if (Singleton<NetworkManager>.instance.GetPlayersInRoom(false).Count == 0)
        {
            CloseHeadless();
        }
    }

    void CreateRoom()
    {
        GameStateManager.GoToState(GameStateType.ConnectingRoom);
        // Always uses the first 3x3 map.
        List<Map> supportedMaps = Singleton<MapManager>.instance.GetMaps(MapType.Map3x3);
        Map map = supportedMaps[0];

        // The room name is 'TestRoom' when the testroom debug option is set, and null otherwise.
        Singleton<NetworkManager>.instance.CreateRoom(Assets._Debug.DebugManager.options[Assets._Debug.DebugOption.testroom] ? "TestRoom": null, map, RoomTag.None, true, DraftType.AllRandom);
    }

    public void CloseHeadless(bool restart = false)
    {
        // A restart request while still connecting is handled as a room-creation error and retried
        // through onError instead of closing.
        if (restart && GameStateManager.Current.Type == GameStateType.ConnectingRoom)//essentially error
        {
            lastErrorTime = Time.time;
            if (!reconnecting)
            {
                StartCoroutine(onError());
            }
        }
        else
        {
            // A restart during or after a game becomes a full close.
            if(GameStateManager.Current.Type==GameStateType.PlayingGame|| GameStateManager.Current.Type == GameStateType.AfterGame)//on playing destroy completely
            {
                restart = false; 
            }
            StartCoroutine(CloseHeadlessCorutine(restart));
        }
    }

    private IEnumerator onError()
    {
        reconnecting = true;
       
        // Polls every 10 s until 30 s have passed since the latest error; a single error at 0 s
        // gives a retry at 30 s, and a second error at 25 s pushes it to 60 s.
        while (Time.time - lastErrorTime < 30)
        {
            yield return new WaitForSeconds(10);
        }
        reconnecting = false;
        // Creates a room only if none was joined in the meantime.
        if (!Singleton<NetworkManager>.instance.lobby.IsInRoom)
        {
            CreateRoom();
        }
    }

    private IEnumerator CloseHeadlessCorutine(bool restart)
    {
        // Once a final close is under way, every further close request is dropped.
        if (closing) yield break; //if already destroying leave

        if (!restart) closing = true;//if just restarting still need to be able to close
        yield return null; //just wait till the end of current cycle
        
        if (GameStateManager.Current.Type == GameStateType.PlayingGame)
        {
            // A game still running is ended with no winner before the replay upload.
            Singleton<GameManager>.instance.ShowWinner(Team.None);
        }


        yield return new WaitForSeconds(1);
        Singleton<NetworkManager>.instance.UploadReplay(); //failsafe 1st upload to have smaller replay upload
        if (restart)
        {
            // Restart: 30 s of grace before quitting the game; the game counter and the logs stay
            // unchanged.
            yield return new WaitForSeconds(30);
            Singleton<GameManager>.instance.QuitGame(); //forceSceneQuit at the current situation
        }
        else if (GamesPlayedOnThisInstance++>10 || randomTimeExpiration<Time.time)
        {
            // The post-increment makes the check see 0 on the first full close and quit on the
            // twelfth, when it sees 11; the lifetime check can quit earlier.
            Debug.Log("Headless closing");
            Application.Quit();
        }
        else
        {
            Debug.Log("Headless restart");
            // A restart clears the caught logs and starts a new log file.
            LogCatcher.ClearLogs();
            InitLogs();
            Singleton<GameManager>.instance.QuitGame();
        }
    }

    /// <summary>
    /// Options that take a value also consume the next argument, e.g. 'region EU testbots' sets
    /// region to EU and TestBots to true; unknown arguments are skipped.
    /// </summary>
    void ParseArguments(string[] args)
    {
        for (var i = 0; i < args.Length; i++)
        {
            switch (args[i])
            {
                case "server":
                    Singleton<NetworkManager>.instance.MasterServerAdress = args[i + 1];
                    i++;
                    break;
                case "guid":
                    // new Guid throws FormatException when the text is not a GUID.
                    gameServerGuid = new Guid(args[i + 1]);
                    i++;
                    break;
                case "region":
                    region = args[i + 1];
                    i++;
                    break;
                case "testbots":
                    TestBots = true;
                    break;
                case "warmup":
                    // A warmup launch asks the application to quit during Start.
                    Application.Quit();
                    break;
            }
        }

    }

    private void OnDestroy()
    {
    }

    public static void InitLogs()
    {
        if (!Directory.Exists(directory))
        {
            Directory.CreateDirectory(directory);
        }

        // Each call names a new file by local time to the millisecond and the process id, so
        // restarts and parallel instances write to separate files.
        logFilePath = directory + "log_" + DateTime.Now.ToString("dd-MM-yyyy-hh-mm-ss-fff")+ "PID" + System.Diagnostics.Process.GetCurrentProcess().Id+"_.txt";
       
        // Removing before adding keeps a single subscription when InitLogs runs again on restart.
        LogCatcher.onAnyLog -= LogHandleEventHeadless;
        LogCatcher.onAnyLog += LogHandleEventHeadless;
    }

    public static void AddMatchIDToLogFileName(long matchID)
    {
    }

    /// <summary>
    /// Opens the current file in append mode for each entry and closes it again; stack traces are
    /// written only for errors and exceptions, and a blank line separates entries.
    /// </summary>
    static private void LogHandleEventHeadless(string logString, string stackTrace, LogType type)
    {
        var sw = new StreamWriter(logFilePath, true);
        sw.WriteLine(logString);
        if (type == LogType.Exception || type == LogType.Error)
        {
            sw.WriteLine(stackTrace);
        }
        sw.WriteLine();
        sw.Flush();
        sw.Close();
    }
}
