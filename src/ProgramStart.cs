using System.Collections.Generic;
using System;
using Assets.maps;
using UnityEngine;

/// <summary>
/// The program's start, in place of the editor's scenes: for each scene the code loads, the
/// objects it holds, with the fields the editor would have set, and the prefabs that
/// Resources.Load hands out. The host registers these and loads FirstScene.
/// The views (layouts, menus, HUD) are in ProgramStart.Layouts.cs, the routine that creates
/// controls for a component's fields and the event bindings in ProgramStart.Views.cs.
/// </summary>
public static partial class ProgramStart
{
    public const string FirstScene = "updater";

    /// <summary>
    /// The maps of MapManager.maps: each is a scene of its own, named after the map.
    /// </summary>
    static readonly Map[] Maps =
    {
        new Map { mapName = "3x3_arena_pvp_cp_10", mapSceneName = "3x3_arena_pvp_cp_10", mapType = MapType.Map3x3, gameMode = GameMode.Classic, localizationKey = "3x3_arena_pvp_cp_10", isMatchMakingMap = true },
        new Map { mapName = "3x3_arena_pvp_dm_10", mapSceneName = "3x3_arena_pvp_dm_10", mapType = MapType.Map3x3, gameMode = GameMode.DeathMatch, localizationKey = "3x3_arena_pvp_dm_10", isMatchMakingMap = true },
        new Map { mapName = "3x3_arena_test", mapSceneName = "3x3_arena_test", mapType = MapType.Map3x3, gameMode = GameMode.CaptureTheFlag, localizationKey = "3x3_arena_test", isMatchMakingMap = false },
    };

    public static void Register()
    {
        Engine.RegisterPrefab("BuildInfo", BuildInfoPrefab);
        Engine.RegisterPrefab(LayoutManager.CommonLayoutPrefab, CommonLayoutPrefab);
        Engine.RegisterPrefab(LayoutManager.MenuLayoutPrefab, MenuLayoutPrefab);
        Engine.RegisterPrefab(LayoutManager.GameLayoutPrefab, GameLayoutPrefab);
        Engine.RegisterPrefab(HeroPrefabName, HeroPrefab);
        Engine.RegisterPrefab("ExplosionRange", ExplosionRangePrefab);
        RegisterUnitPrefabs();
        RegisterSkillPrefabs();

        Engine.RegisterScene("updater", Updater);
        Engine.RegisterScene("main", MainScene);
        Engine.RegisterScene("calibration", Calibration);
        Engine.RegisterScene("goToMain", GoToMain);
        foreach (Map map in Maps)
        {
            string sceneName = map.mapSceneName;
            Engine.RegisterScene(sceneName, () => MapScene(sceneName));
        }
    }

    static GameObject BuildInfoPrefab()
    {
        var info = new GameObject("BuildInfo").AddComponent<BuildInfo>();
        info.version = "1";
        info.branch = "main";
        info.time = 1;
        info.stage = Stage.PRODUCTION;
        return info.gameObject;
    }

    // ---- updater: the download of the game's data, then main ----

    static void Updater()
    {
        var managers = new GameObject("DontDestroyManagers");
        managers.AddComponent<DontDestroyManagers>();
        Child(managers, "QualityManager").AddComponent<QualityManager>();
        Child(managers, "FileDownloader").AddComponent<FileDownloader>();
        Child(managers, "FileUploader").AddComponent<FileUploader>();

        new GameObject("LanguageManager").AddComponent<Assets._Manager.LanguageManager>().availableLanguages = new List<string> { "EN", "PL" };

        // The updater's GUI: the progress of the download and the dialog UIPopup shows.
        GameObject gui = GuiRoot("UpdaterGUI");
        gui.AddComponent<DontDestroyUpdaterGUI>();
        GameObject progress = Child(gui, "Progress");
        progress.AddComponent<dfPanel>();
        var label = Control<dfLabel>(progress, "Label");
        var labelSize = Control<dfLabel>(progress, "LabelSize");
        var progressBarPanel = Control<dfPanel>(progress, "ProgressBarPanel");
        var progressBar = Control<dfProgressBar>(progressBarPanel.gameObject, "ProgressBar");
        var progressLabel = Control<dfLabel>(progressBarPanel.gameObject, "ProgressLabel");
        Dialog(gui);
        FillControls(gui);

        // Tells the updater whether a gamepad is in use, which sends a first run to calibration.
        InputManagerObject();

        var updater = new GameObject("UpdateManager").AddComponent<UpdateManager>();
        updater.label = label;
        updater.labelSize = labelSize;
        updater.progressLabel = progressLabel;
        updater.progressBar = progressBar;
        updater.progressBarPanel = progressBarPanel;
        updater.guiContainers = new System.Collections.Generic.List<GameObject> { progress };
    }

    // ---- main: the managers and the session's states ----

    static void MainScene()
    {
        new GameObject("GameStateManager").AddComponent<GameStateManager>();
        GameStatesObject();
        new GameObject("UIMenuManager").AddComponent<_GUI._Daikon.Menu.UIMenuManager>();
        new GameObject("GUIManager").AddComponent<GUIManager>();
        new GameObject("LayoutManager").AddComponent<LayoutManager>();

        new GameObject("QualityManager").AddComponent<QualityManager>();
        new GameObject("FileDownloader").AddComponent<FileDownloader>();
        new GameObject("FileUploader").AddComponent<FileUploader>();
        DebugConsoleView();
        // Started before the network, which it sets up as the headless master.
        HeadlessMaster();
        new GameObject("NetworkManager").AddComponent<NetworkManager>();
        NetworkParts();
        new GameObject("ServiceManager").AddComponent<ServiceManager>();
        new GameObject("PlayerManager").AddComponent<Assets._Manager.PlayerManager>().prefab = ((GameObject)Resources.Load(HeroPrefabName)).GetComponent<Hero>();
        new GameObject("InitDataManager").AddComponent<InitDataManager>().LoadInitType = LoadInitDataType.JsonWWW;
        new GameObject("MapManager").AddComponent<MapManager>().maps = Maps;
        new GameObject("DataLoader").AddComponent<DataLoader>();
        new GameObject("TextureManager").AddComponent<TextureManager>();
        new GameObject("DataPackageManager").AddComponent<DataPackageManager>();
        new GameObject("PoolForEnTities").AddComponent<PoolForEnTities>();
        BotManagerObject();
        new GameObject("SocialManager").AddComponent<SocialManager>();
        new GameObject("XmppClient").AddComponent<XmppClient>();
        new GameObject("InAppPurchaseManager").AddComponent<InAppPurchaseManager>();
        new GameObject("ShopManager").AddComponent<Assets._Shop.ShopManager>();
        new GameObject("AchievementManager").AddComponent<Assets._Data.Unlocks.AchievementManager>();
        TutorialParts();
        new GameObject("UIColors").AddComponent<UIColors>();
        new GameObject("SkillManager").AddComponent<SkillManager>();
        // Lives on through the games: the game layout made before a map loads listens to it.
        new GameObject("EntityManager").AddComponent<EntityManager>();

        var audio = new GameObject("AudioManager").AddComponent<AudioManager>();
        audio.trans = audio.transform;
        audio.audioEvents = Child(audio.gameObject, "AudioEvents").AddComponent<AudioEvents>();
        FillControls(audio.gameObject);

        var effects = new GameObject("EffectManager").AddComponent<EffectManager>();
        effects.trans = effects.transform;

        InputManagerObject();

        MenuScenery();

        // Made last, as its Start moves the session to its first state.
        new GameObject("GameManager").AddComponent<Assets.game.GameManager>();
    }

    /// <summary>
    /// One GameStateItem for each GameStateType, each holding its state, a component on a child
    /// of the GameStates object.
    /// </summary>
    static void GameStatesObject()
    {
        var states = new GameObject("GameStates").AddComponent<GameStates>();
        states.stateItems = new[]
        {
            StateItem<InitializingState>(states, GameStateType.Initializing),
            StateItem<LoadingMenuState>(states, GameStateType.LoadingMenu),
            StateItem<LoginState>(states, GameStateType.Login),
            StateItem<ConnectingDBState>(states, GameStateType.ConnectingDB),
            StateItem<MainMenuState>(states, GameStateType.MainMenu),
            StateItem<RoomLobbyState>(states, GameStateType.RoomLobby),
            StateItem<ConnectingRoomState>(states, GameStateType.ConnectingRoom),
            StateItem<LoadingGameState>(states, GameStateType.LoadingGame),
            StateItem<PlayingGameState>(states, GameStateType.PlayingGame),
            StateItem<AfterGameState>(states, GameStateType.AfterGame),
        };
    }

    static GameStateItem StateItem<T>(GameStates states, GameStateType type) where T : GameState
    {
        return new GameStateItem { Type = type, State = Child(states.gameObject, type.ToString()).AddComponent<T>() };
    }

    static void InputManagerObject()
    {
        var input = new GameObject("InputManager").AddComponent<InputManager>();
        input.mouseController = Child(input.gameObject, "MouseController").AddComponent<MouseController>();
        input.touchController = Child(input.gameObject, "TouchController").AddComponent<TouchController>();
        input.padController = Child(input.gameObject, "PadController").AddComponent<PadController>();
    }

    // ---- calibration: the GUI scale for gamepads, then main ----

    static void Calibration()
    {
        InputManagerObject();
        GameObject gui = GuiRoot("CalibrationGUI");
        GameObject container = Child(gui, "CalibrationContainer");
        container.AddComponent<dfPanel>();
        Control<dfLabel>(container, "Label");

        var calibration = new GameObject("CalibrationManager").AddComponent<CalibrationManager>();
        calibration.camera = Child(calibration.gameObject, "Camera").AddComponent<Camera>();
        calibration.camera.orthographic = true;
        calibration.camera.orthographicSize = 1f;
        calibration.guiContainer = container;
    }

    // ---- goToMain: the scene a game returns to the menus through ----

    static void GoToMain()
    {
        // The managers, the states and the layouts live on from main; this scene holds the
        // menus' scenery again: art, and the character preview and camera the menus use.
        MenuScenery();
    }

    /// <summary>
    /// What the menus show besides their GUI: the character preview and the menu camera, scene
    /// objects that a map's loading drops.
    /// </summary>
    static void MenuScenery()
    {
        var preview = new GameObject("OutGameCharacterPreview").AddComponent<OutGameCharacterPreview>();
        preview.camera = Child(preview.gameObject, "PreviewCamera").AddComponent<Camera>();
        preview.heroPosition = Child(preview.gameObject, "HeroPosition").transform;
        preview.LookAtPosition = Child(preview.gameObject, "LookAtPosition").transform;
        preview.heroPedestal = Child(preview.gameObject, "HeroPedestal");
        preview.heroPedestalNews = Child(preview.gameObject, "HeroPedestalNews");
        preview.CurrentCharacterGameObjects = new System.Collections.Generic.List<GameObject>();
        preview.neutralHeroView = new _GUI._Daikon.Menu.Profile.UICharacterViewSettings();
        preview.magicHeroView = new _GUI._Daikon.Menu.Profile.UICharacterViewSettings();
        preview.rangeHeroView = new _GUI._Daikon.Menu.Profile.UICharacterViewSettings();
        preview.meleeHeroView = new _GUI._Daikon.Menu.Profile.UICharacterViewSettings();
        FillControls(preview.gameObject);

        var menuCamera = new GameObject("Main Camera");
        menuCamera.tag = "MainCamera";
        menuCamera.AddComponent<Camera>();
    }

    // ---- the maps: the in-game managers; the scenery (terrain, static objects) is art ----

    static void MapScene(string sceneName)
    {
        var statics = new GameObject("StaticObjectsManager").AddComponent<StaticObjectsManager>();
        statics.staticObjects = new GameObject[0];
        statics.prefabsInScenes = new string[0];
        // A flat ground: the height map's texture, one pixel a HeightMap.step of the map.
        statics.sceneHeightMap = new Texture2D((int)(MapSize.x / HeightMap.step) + 1, (int)(MapSize.y / HeightMap.step) + 1);

        new GameObject("_workers");
        new GameObject("SpawnManager").AddComponent<SpawnManager>();
        new GameObject("MinionManager").AddComponent<MinionManager>();
        SelectionRings(new GameObject("SelectionManager").AddComponent<SelectionManager>());
        new GameObject("FOWSystem").AddComponent<FOWSystem>();
        new GameObject("FogOfWar").AddComponent<FogOfWar>().TeamFlags = new bool[2];
        new GameObject("LightManager").AddComponent<LightManager>();
        new GameObject("PingTargetManager").AddComponent<PingTargetManager>().pingMinimapPrefab = MinimapMark("PingMark");
        new GameObject("DrawSkillCatcher").AddComponent<DrawSkillCatcher>();
        new GameObject("PointerRecorder").AddComponent<PointerRecorder>();
        new GameObject("MutagenManager").AddComponent<MutagenManager>();
        new GameObject("SiegeViewfinder").AddComponent<SiegeViewfinder>();

        var minimap = new GameObject("MinimapScreener").AddComponent<MinimapScreener>();
        minimap.fullViewMapPlane = Child(minimap.gameObject, "FullViewMapPlane").transform;
        minimap.fullViewMapPlane.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse"));
        minimap.fogDrawer = Child(minimap.gameObject, "FogDrawer").AddComponent<MeshRenderer>();
        minimap.fogDrawer.sharedMaterial = new Material(Shader.Find("Diffuse"));
        minimap.pawnDrawer = minimap.gameObject.AddComponent<PawnDrawer>();
        minimap.effectDrawer = minimap.gameObject.AddComponent<MinimapEffectDrawer>();
        minimap.mapLeftBot = MapLeftBot;
        minimap.mapSize = MapSize;
        Child(minimap.gameObject, "Selector").tag = "Selector";

        MapPlacements(sceneName);
        SpawnPools();

        var camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.AddComponent<CameraController>();
        camera.AddComponent<SilhouetteController>();
        FreeFlyCamera(sceneName);
    }

    // ---- helpers ----

    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go;
    }

    /// <summary>
    /// A GUI's root: the dfGUIManager and dfInputManager that Daikon Forge draws and reads input
    /// with.
    /// </summary>
    static GameObject GuiRoot(string name)
    {
        var root = new GameObject(name);
        root.AddComponent<dfGUIManager>();
        root.AddComponent<dfInputManager>();
        return root;
    }
}
