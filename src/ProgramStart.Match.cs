using System.Collections.Generic;
using System.Linq;
using _GUI._Daikon.Core;
using _GUI._Daikon.Menu.Champion;
using _GUI._Daikon.Menu.Play;
using _GUI._Daikon.Menu.RoomLobby;
using Assets._Client;
using Assets._Controllable.BasicEntity;
using UnityEngine;

/// <summary>
/// The match's parts of the program's start: the play menu's modes and the maps they offer.
/// </summary>
public static partial class ProgramStart
{
    /// <summary>
    /// The play menu's mode buttons (PVP and co-op online, practice in either mode), each bringing
    /// in its menu, and the maps each mode offers.
    /// </summary>
    static void PlayMenuModes(UIPlayMenu playMenu, UIPVPMenu pvp, UICOOPMenu coop, UIOfflinePlay practice)
    {
        List<string> matchmakingMaps = Maps.Where(map => map.isMatchMakingMap).Select(map => map.mapName).ToList();
        pvp.AvailableMaps = new List<string>(matchmakingMaps);
        coop.AvailableMaps = new List<string>(matchmakingMaps);
        practice.AvailableMaps = Maps.Select(map => map.mapName).ToList();

        playMenu.buttonsOnline = new[]
        {
            MenuButton<UIMenuButton>(playMenu.gameObject, "PVPButton", pvp),
            MenuButton<UIMenuButton>(playMenu.gameObject, "COOPButton", coop),
        };
        MenuButton<UIMenuButton>(playMenu.gameObject, "PracticeButton", practice);
    }

    /// <summary>
    /// The room lobby's champion card: a button holding the card, copied for each hero.
    /// </summary>
    static void RoomLobbyView(UIRoomLobby roomLobby)
    {
        roomLobby.ChampionCardPrefab = Prefab<dfButton>("ChampionCard", typeof(UIChampionMenuCard)).GetComponent<UIChampionMenuCard>();
    }

    static void RoomLobbyBindings(GameObject root)
    {
        Bind<UIRoomLobby>(root, "startButton", "OnStartClick");
        Bind<UIRoomLobby>(root, "readyButton", "OnReadyClick");
    }

    /// <summary>
    /// The game loading screen's three player slots of each team.
    /// </summary>
    static void LoadingScreenSlots(_GUI._Daikon.Screen.UIGameLoadingScreen screen)
    {
        screen.westTeamSlots = new List<_GUI._Daikon.Common.UILoadingScreenPlayerSlot>();
        screen.eastTeamSlots = new List<_GUI._Daikon.Common.UILoadingScreenPlayerSlot>();
        for (int slot = 0; slot < 3; slot++)
        {
            screen.westTeamSlots.Add(View<_GUI._Daikon.Common.UILoadingScreenPlayerSlot>(screen.gameObject, "WestSlot" + slot));
            screen.eastTeamSlots.Add(View<_GUI._Daikon.Common.UILoadingScreenPlayerSlot>(screen.gameObject, "EastSlot" + slot));
        }
    }

    /// <summary>
    /// The game layout's rows made for each player: the summary's three rows of each team.
    /// </summary>
    static void GameLayoutRows(GameObject root)
    {
        var summary = root.GetComponentsInChildren<_GUI._Daikon.HUD.HUDSummary>(true).First();
        SummaryRows(summary.westTeamPanel, summary.eastTeamPanel, summary.westTeam, summary.eastTeam);
    }

    /// <summary>
    /// A summary's three player rows of each team, in its team panels.
    /// </summary>
    static void SummaryRows(dfPanel westPanel, dfPanel eastPanel, List<_GUI._Daikon.Item.HUDSummaryPlayerItem> west, List<_GUI._Daikon.Item.HUDSummaryPlayerItem> east)
    {
        for (int slot = 0; slot < 3; slot++)
        {
            west.Add(View<_GUI._Daikon.Item.HUDSummaryPlayerItem>(westPanel.gameObject, "WestPlayer" + slot));
            east.Add(View<_GUI._Daikon.Item.HUDSummaryPlayerItem>(eastPanel.gameObject, "EastPlayer" + slot));
        }
        foreach (var row in west.Concat(east))
            FillControls(row.gameObject);
    }

    /// <summary>
    /// The kill log: a scroll panel adding a row for each hero's death, from one of three rows
    /// holding the killer's and the victim's icons.
    /// </summary>
    static void HUDLogsView(GameObject root)
    {
        GameObject logs = Child(root, "HUDLogs");
        logs.AddComponent<dfScrollPanel>();
        var hudLogs = logs.AddComponent<_GUI._Daikon.HUD.HUDLogs>();
        hudLogs.blueKillLogPrefab = Prefab<dfPanel>("BlueKillLog", typeof(_GUI._Daikon.HUD.Item.LogHUDItem));
        hudLogs.redKillLogPrefab = Prefab<dfPanel>("RedKillLog", typeof(_GUI._Daikon.HUD.Item.LogHUDItem));
        hudLogs.neutralKillLogPrefab = Prefab<dfPanel>("NeutralKillLog", typeof(_GUI._Daikon.HUD.Item.LogHUDItem));
    }

    // ---- the bots ----

    /// <summary>
    /// The bots' manager, with its tick durations and the behaviour tree of every game mode.
    /// </summary>
    static void BotManagerObject()
    {
        var bots = new GameObject("BotManager").AddComponent<BotManager>();
        bots.easiestBotTickDuration = 1f;
        bots.hardestBotTickDuratoin = 0.25f;
        bots.modesAI = System.Enum.GetValues(typeof(GameMode)).Cast<GameMode>()
            .Select(mode => new CustomReactsInMode { gameMode = mode, defaultReact = BotTree() })
            .ToArray();
    }

    /// <summary>
    /// A bot's tree: learn the skills, go home when low on life, fight an enemy in sight, or walk
    /// the lane (HeroActions).
    /// </summary>
    static Reactable BotTree()
    {
        var tree = new React.Selector();
        tree.children.Add(new React.Action { functionName = "LearnSkills" });
        tree.children.Add(BotStep("IsLowOnLife", "GoHome"));
        tree.children.Add(BotStep("SeesEnemy", "Fight"));
        tree.children.Add(new React.Action { functionName = "WalkLane" });
        return new Reactable { root = tree };
    }

    static React.Sequence BotStep(string condition, string action)
    {
        var step = new React.Sequence();
        step.children.Add(new React.Condition { functionName = condition });
        step.children.Add(new React.Action { functionName = action });
        return step;
    }

    // ---- the entities' prefabs ----

    const string HeroPrefabName = "Hero";

    /// <summary>
    /// The hero that PlayerManager and BotManager copy for each player: the hero and both its
    /// controllers, the one that runs it on the game master and the one that follows it elsewhere.
    /// </summary>
    static GameObject HeroPrefab()
    {
        var hero = new GameObject(HeroPrefabName);
        hero.AddComponent<Hero>();
        hero.AddComponent<HeroMasterController>();
        hero.AddComponent<HeroSlaveController>();
        hero.AddComponent<Assets._Controller.Dispatcher.HeroInputLocalDispatcher>();
        hero.AddComponent<Assets._Controller.Dispatcher.HeroInputNetworkDispatcher>();
        MainRendererOf(hero);
        HeroVoice(hero);
        HeroParts(hero.GetComponent<Hero>());
        return hero;
    }

    /// <summary>
    /// The renderer an entity colours and hides: a blank mesh renderer under it.
    /// </summary>
    static MainRenderer MainRendererOf(GameObject entity)
    {
        GameObject body = Child(entity, "Body");
        var main = body.AddComponent<MainRenderer>();
        main.mainRenderer = body.AddComponent<MeshRenderer>();
        main.mainRenderer.sharedMaterial = new Material(Shader.Find("Diffuse"));
        return main;
    }

    /// <summary>
    /// The circle a skill shows its range with.
    /// </summary>
    static GameObject ExplosionRangePrefab()
    {
        var circle = new GameObject("ExplosionRange");
        circle.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse"));
        return circle;
    }
}
