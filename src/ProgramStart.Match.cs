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
        for (int slot = 0; slot < 3; slot++)
        {
            summary.westTeam.Add(View<_GUI._Daikon.Item.HUDSummaryPlayerItem>(summary.westTeamPanel.gameObject, "WestPlayer" + slot));
            summary.eastTeam.Add(View<_GUI._Daikon.Item.HUDSummaryPlayerItem>(summary.eastTeamPanel.gameObject, "EastPlayer" + slot));
        }
        foreach (var row in summary.westTeam.Concat(summary.eastTeam))
            FillControls(row.gameObject);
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

    // ---- the maps' placements: a square arena, West at the bottom, East at the top ----

    static readonly Vector2 MapLeftBot = new Vector2(-50f, -50f);
    static readonly Vector2 MapSize = new Vector2(100f, 100f);

    /// <summary>
    /// The places a map holds: the heroes' spawn points of each team, one a slot.
    /// </summary>
    static void MapPlacements(string sceneName)
    {
        var spawn = EntityManager.instance.spawn;
        foreach (var byType in spawn.Values)
        {
            foreach (var points in byType.Values)
                points.Clear();
        }
        for (int slot = 0; slot < 3; slot++)
        {
            spawn[Team.West][EType.Hero].Add(new Vector3(-4f + 4f * slot, 0f, -40f));
            spawn[Team.East][EType.Hero].Add(new Vector3(-4f + 4f * slot, 0f, 40f));
        }
    }
}
