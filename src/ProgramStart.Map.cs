/*
 * Builds a scene's map objects and registers the prefabs that map spawns. MapPlacements looks up
 * the scene's game mode and adds the pathfinder, pre-initializer and ground. It clears every spawn
 * list, then lays out either a death-match ring or two mirrored team halves, each with a lane, a
 * wave spawner and extras chosen by mode. MapEntity and Art are the shared builders: MapEntity
 * makes a positioned, teamed entity with a body and controllers, and Art registers a blank model
 * with Engine and loads it back by name. MinionPrefab, WorkerPrefab and the drop lookup load by
 * names that RegisterUnitPrefabs registers, so that registration has to happen before the map is
 * placed.
 */
using System.Collections.Generic;
using System.Linq;
using Assets._Client;
using Assets._Controllable.BasicEntity;
using Assets._Controllable.HealingTower;
using Assets._Controllable.Tower;
using Assets._Controller.Minion;
using Assets._Maps;
using Assets._Pathfinding;
using UnityEngine;

/// <summary>
/// The maps' parts of the program's start: what a map's code looks up, placed plainly on a square
/// arena, West at the bottom and East at the top, and the prefabs of the units the maps spawn.
/// Terrain, props and art are not built.
/// </summary>
public static partial class ProgramStart
{
    /// <summary>
    /// Together with MapSize this gives a square running from -50 to +50 on both x and z.
    /// </summary>
    static readonly Vector2 MapLeftBot = new Vector2(-50f, -50f);
    /// <summary>
    /// The ground collider created in MapPlacements is sized from this: 100 by 100, with zero
    /// height.
    /// </summary>
    static readonly Vector2 MapSize = new Vector2(100f, 100f);

    /// <summary>
    /// Each team's side of the map: -1 for West (the bottom, negative z), +1 for East.
    /// </summary>
    static float Side(Team team)
    {
        // Every team other than West gets +1, including Neutral and the death-match teams. For
        // example, West's outer tower lands at z = 20 * -1 = -20 and East's at +20.
        return team == Team.West ? -1f : 1f;
    }

    static void MapPlacements(string sceneName)
    {
        // First throws if no listed map has this scene name, so only scenes present in Maps can be
        // placed.
        GameMode mode = Maps.First(map => map.mapSceneName == sceneName).gameMode;

        new GameObject("AstarPath").AddComponent<AstarPath>();
        new GameObject("PreInitializer").AddComponent<PreInitializer>();
        // The ground the pointer and the height map raycast against.
        new GameObject("Ground").AddComponent<BoxCollider>().size = new Vector3(MapSize.x, 0f, MapSize.y);

        // The lists are emptied rather than replaced, so the team and type keys must already
        // exist; the indexing that follows would throw on a missing key.
        var spawn = EntityManager.instance.spawn;
        foreach (var byType in spawn.Values)
        {
            foreach (var points in byType.Values)
                points.Clear();
        }

        // A death match returns early, so it gets no bases, towers, lanes or wave spawner.
        if (mode == GameMode.DeathMatch)
        {
            DeathMatchPlacements(spawn);
            return;
        }

        foreach (Team team in new[] { Team.West, Team.East })
        {
            // Three hero spawns per team at x = -4, 0 and 4, all at z = ±40 in front of the base.
            for (int slot = 0; slot < 3; slot++)
                spawn[team][EType.Hero].Add(new Vector3(-4f + 4f * slot, 0f, 40f * Side(team)));
        }

        var lanes = new Dictionary<Team, Waypoints>();
        var chests = new List<Chest>();
        var towers = new Dictionary<Team, Tower>();
        foreach (Team team in new[] { Team.West, Team.East })
        {
            // The base at z = ±46 is also where the enemy lane's last waypoint ends.
            MapEntity<Assets._Controllable.Base.Base>("Base" + team, team, new Vector3(0f, 0f, 46f * Side(team)), typeof(BaseMasterController), typeof(StillEntitySlaveController));
            Tower outer = TowerEntity("TowerOuter" + team, team, new Vector3(0f, 0f, 20f * Side(team)));
            Tower inner = TowerEntity("TowerInner" + team, team, new Vector3(0f, 0f, 32f * Side(team)));
            // The inner tower is chained behind the outer one, and only the inner tower is kept
            // for the commanders' previousTower.
            inner.previousTower = new[] { outer };
            towers[team] = inner;

            // The healing tower only gets a slave controller, unlike the other map entities here.
            var healing = MapEntity<HealingTower>("HealingTower" + team, team, new Vector3(10f, 0f, 42f * Side(team)), typeof(HealingTowerSlaveController));
            healing.skillAuraName = "HealingAura";

            var vendor = MapEntity<VendorEntity>("Vendor" + team, team, new Vector3(-10f, 0f, 42f * Side(team)), typeof(VendorMasterController), typeof(VendorSlaveController));
            vendor.ShopType = Assets._Shop.ShopType.Base;
            vendor.isIntelHolder = true;

            // The chest sits at x = -16, mirroring the chest vendor at x = +16.
            var chest = MapEntity<Chest>("Chest" + team, team, new Vector3(-16f, 0f, 40f * Side(team)), typeof(ChestMasterController), typeof(StillEntitySlaveController));
            chest.SkinType = SkinType.Chest;
            GameObject chestModel = Child(chest.gameObject, "Skin");
            chestModel.AddComponent<Animation>();
            var chestAnimation = chestModel.AddComponent<ChestAnimationController>();
            chestAnimation.animationClips = new[] { "Closed", "Open" };
            chest.animationController = chestAnimation;
            chests.Add(chest);
            MapEntity<ChestVendor>("ChestVendor" + team, team, new Vector3(16f, 0f, 40f * Side(team)), typeof(ChestVendorMasterController), typeof(StillEntitySlaveController));

            // Built last in the loop; the dictionary is filled for both teams before the spawner
            // reads it.
            lanes[team] = Lane("Lane" + team, team);
        }

        // Runs after the loop so both lanes and both chests exist; TestArenaPlacements depends on
        // this spawner already being in the scene.
        EntitySpawnerOf(lanes, chests);

        // Only Classic gets conquest points and teleports, and only CaptureTheFlag gets the
        // test-arena pieces; any other mode gets neither.
        if (mode == GameMode.Classic)
        {
            ConquestPoints();
            ConquestTeleports();
        }
        if (mode == GameMode.CaptureTheFlag)
            TestArenaPlacements(towers);

        // Monsters appear in every non-death-match mode; DeathMatchPlacements calls this itself.
        Monsters();
    }

    /// <summary>
    /// In the death match each player is a team of its own (teams 5 to 12), spawned in a ring.
    /// </summary>
    static void DeathMatchPlacements(Dictionary<Team, Dictionary<EType, List<Vector3>>> spawn)
    {
        // Each team from 5 up to TeamCount - 1 gets one ring position.
        for (int team = 5; team < TeamExtensions.TeamCount; team++)
        {
            // Positions step by one eighth of a turn. Team 5 has angle 0, placing it at (0, 0,
            // 35); team 7 has angle π/2, placing it at (35, 0, 0).
            float angle = (team - 5) * Mathf.PI * 2f / 8f;
            // The three slots run along x from the ring point, at offsets 0, 2 and 4.
            for (int slot = 0; slot < 3; slot++)
                spawn[(Team)team][EType.Hero].Add(new Vector3(Mathf.Sin(angle) * 35f, 0f, Mathf.Cos(angle) * 35f) + new Vector3(2f * slot, 0f, 0f));
        }
        // Death matches get the conquest points and monsters but no lanes.
        ConquestPoints();
        Monsters();
    }

    /// <summary>
    /// An entity of the map: its component, its team, its body and the controllers it carries.
    /// </summary>
    static T MapEntity<T>(string name, Team team, Vector3 position, params System.Type[] controllers) where T : Entity
    {
        // The position is set before any component is added, so components see their final place
        // when they are attached.
        var go = new GameObject(name);
        go.transform.position = position;
        T entity = go.AddComponent<T>();
        // The team is assigned immediately after the entity component is added, before the body
        // and controllers exist.
        entity.awakeTeam = team;
        MainRendererOf(go);
        // Controllers are added in the order passed; an empty list leaves the entity with only its
        // body.
        foreach (System.Type controller in controllers)
            go.AddComponent(controller);
        return entity;
    }

    static Tower TowerEntity(string name, Team team, Vector3 position)
    {
        // Every tower gets both a master and a slave controller.
        Tower tower = MapEntity<Tower>(name, team, position, typeof(TowerMasterController), typeof(TowerSlaveController));
        // The scene's model until the bundle's one replaces it.
        Child(tower.gameObject, "Skin");
        tower.explosionPrefab = Art("TowerExplosion");
        tower.burningPrefab = Art("TowerBurning");
        // Defaults to no predecessor; MapPlacements then overwrites this for the inner tower.
        tower.previousTower = new Tower[0];
        return tower;
    }

    /// <summary>
    /// The middle lane a team's minions walk, from their base to the enemy's.
    /// </summary>
    static Waypoints Lane(string name, Team team)
    {
        var lane = new GameObject(name).AddComponent<Waypoints>();
        // The offsets are written from West's side: -z * Side(West) gives z as listed, so West's
        // lane runs -36, -20, 0, 20, 32, 46. It starts behind its own inner tower and passes
        // East's outer (20) and inner (32) towers to East's base. East's lane is the mirror image:
        // 36 down to -46.
        lane.points = new[] { -36f, -20f, 0f, 20f, 32f, 46f }
            .Select((z, i) => { Transform point = Child(lane.gameObject, "Waypoint" + i).transform; point.position = new Vector3(0f, 0f, -z * Side(team)); return point; })
            .ToArray();
        return lane;
    }

    /// <summary>
    /// One trigger that sends a wave down each team's lane every 30 seconds after the warmup: two
    /// melee minions and a ranged one.
    /// </summary>
    static void EntitySpawnerOf(Dictionary<Team, Waypoints> lanes, List<Chest> chests)
    {
        var spawner = new GameObject("EntitySpawner").AddComponent<EntitySpawner>();
        var waves = new List<EntityWave>();
        foreach (var lane in lanes)
        {
            // Each team has its own wave, named after the team.
            var wave = Child(spawner.gameObject, "Wave" + lane.Key).AddComponent<EntityWave>();
            // Minions spawn at the lane's first waypoint, just behind their own inner tower.
            var point = new EntityWave.SpawnPoint { point = lane.Value.points[0], lane = Assets._Maps.Lane.Middle, waypoints = lane.Value };
            wave.entities = new[]
            {
                new EntityWave.Prefabs { prefab = MinionPrefab(false, lane.Key), count = 2, spawnPoints = new[] { point } },
                new EntityWave.Prefabs { prefab = MinionPrefab(true, lane.Key), count = 1, spawnPoints = new[] { point } },
            };
            waves.Add(wave);
        }
        // The chests of intel come back when they have stood dead (or untouched) for five minutes.
        var chestWave = Child(spawner.gameObject, "WaveChests").AddComponent<EntityWave>();
        // Each chest is its own prefab and respawns at its own transform, with one chest per
        // entry.
        chestWave.entities = chests
            .Select(chest => new EntityWave.Prefabs { prefab = chest, count = 1, spawnPoints = new[] { new EntityWave.SpawnPoint { point = chest.transform, gameObject = chest.gameObject } } })
            .ToArray();
        // The minion trigger fires on a 30-second timer and the chest trigger on a 60-second one;
        // only the minion trigger sets ignoreFirstTriggerTimer.
        spawner.waveTriggers = new[]
        {
            new EntitySpawner.WaveTrigger { triggerName = "Minions", timer = 30f, waves = waves.ToArray(), ignoreFirstTriggerTimer = true },
            new EntitySpawner.WaveTrigger { triggerName = "Chests", timer = 60f, waves = new[] { chestWave } },
        };
    }

    /// <summary>
    /// The test arena's own pieces: the tickets of capture the flag, each team's commander behind
    /// its inner tower, its siege engine with the workers that serve it, a training dummy, an
    /// activator that shocks whoever hits it or crosses its line, and a bridge on the lane held up
    /// by two supports.
    /// </summary>
    static void TestArenaPlacements(Dictionary<Team, Tower> towers)
    {
        new GameObject("TicketCaptureQuest").AddComponent<TicketCaptureQuest>();
        // Finds the spawner that EntitySpawnerOf built, so this must run after it.
        var spawner = Object.FindObjectOfType<EntitySpawner>();
        var workerWaves = new List<EntityWave>();
        foreach (Team team in new[] { Team.West, Team.East })
        {
            var commander = MapEntity<Commander>("Commander" + team, team, new Vector3(6f, 0f, 44f * Side(team)), typeof(CommanderMasterController));
            // The commander's predecessor is the inner tower recorded in MapPlacements.
            commander.previousTower = new Entity[] { towers[team] };

            var siege = MapEntity<Siege>("Siege" + team, team, new Vector3(-24f, 0f, 30f * Side(team)), typeof(SiegeMasterController), typeof(SiegeSlaveController));
            siege.siegeSkillName = "SiegeShot";
            siege.destroyedMesh = Child(siege.gameObject, "Destroyed");
            // The destroyed mesh starts hidden.
            siege.destroyedMesh.SetActive(false);
            siege.animationController = Child(siege.gameObject, "Skin").AddComponent<SiegeAnimationController>();
            // This work station becomes the workplace of the workers spawned below.
            var station = siege.gameObject.AddComponent<WorkStation>();

            var wave = Child(spawner.gameObject, "WaveWorkers" + team).AddComponent<EntityWave>();
            Transform point = Child(wave.gameObject, "WorkerSpawn").transform;
            // Workers spawn at x = -20, z = ±40, close to their siege at x = -24, z = ±30.
            point.position = new Vector3(-20f, 0f, 40f * Side(team));
            wave.entities = new[] { new EntityWave.Prefabs { prefab = WorkerPrefab(team), count = 1, spawnPoints = new[] { new EntityWave.SpawnPoint { point = point, workplace = station } } } };
            workerWaves.Add(wave);
        }
        // The workers trigger is appended, so the minion and chest triggers are kept.
        spawner.waveTriggers = spawner.waveTriggers
            .Concat(new[] { new EntitySpawner.WaveTrigger { triggerName = "Workers", timer = 45f, waves = workerWaves.ToArray(), ignoreFirstTriggerTimer = true } })
            .ToArray();

        var dummy = MapEntity<Assets._Controllable.DummyEntity.DummyEntity>("TrainingDummy", Team.Neutral, new Vector3(-20f, 0f, -20f), typeof(Assets._AI.Controller.Dummy.DummyMasterController));
        // The dummy is a neutral target with 3000 life regenerating 50, and empty gold and
        // experience values.
        dummy.gameObject.AddComponent<Assets._Controllable.DummyEntity.DummyInitStats>().initValues = new MoveAttackerInitValues { entityName = "Training Dummy", maxLife = 3000f, lifeRegen = 50f, visibilityRange = 5f, goldValues = new GoldInitValues(), expValues = new ExpInitValues() };

        var activator = MapEntity<EntityActivator>("Activator", Team.Neutral, new Vector3(20f, 0f, -20f), typeof(EntityActivatorMasterController), typeof(EntityActivatorSlaveController));
        activator.baseName = "Activator";
        activator.skillNameOnHit = activator.skillNameOnLineColide = "ActivatorShock";
        // A 10-unit line from x = 15 to x = 25 at -25, 2 units wide, near the activator at (20, 0,
        // -20).
        activator.lineActivationBegin = new Vector2(15f, -25f);
        activator.lineActivationEnd = new Vector2(25f, -25f);
        activator.lineActivationWidth = 2f;

        var bridge = new GameObject("BreakableBridge").AddComponent<BreakableBridge>();
        // If no AstarPath is active yet, this falls back to searching the scene, which finds the
        // one created at the start of MapPlacements.
        bridge.astar = AstarPath.active ?? Object.FindObjectOfType<AstarPath>();
        bridge.BridgeObjectName = "Bridge";
        Child(bridge.gameObject, "Bridge").AddComponent<Animator>();
        bridge.updateGraphObject = Child(bridge.gameObject, "BridgeArea").AddComponent<Pathfinding.GraphUpdateScene>();
        bridge.updateGraphObject.useWorldSpace = true;
        bridge.updateGraphObject.modifyWalkability = true;
        // An 8 by 6 rectangle in world coordinates, centred on the origin, whose walkability the
        // bridge changes.
        bridge.updateGraphObject.points = new[] { new Vector3(-4f, 0f, -3f), new Vector3(4f, 0f, -3f), new Vector3(4f, 0f, 3f), new Vector3(-4f, 0f, 3f) };
        // One support per sign: x = -5 becomes Left and x = +5 becomes Right, on either side of
        // the bridge area.
        bridge.supports = new[] { -5f, 5f }.Select(x =>
        {
            var support = MapEntity<BridgeSupport>("BridgeSupport" + (x < 0 ? "Left" : "Right"), Team.Neutral, new Vector3(x, 0f, 0f), typeof(BridgeSupportMasterController));
            support.initData = new EntityInitValues { entityName = "Bridge Support", codeName = "BridgeSupport", maxLife = 800f, armor = 0.2f, visibilityRange = 6f, goldValues = new GoldInitValues(), expValues = new ExpInitValues() };
            return support;
        }).ToArray();
    }

    /// <summary>
    /// A conquest point on each side of the middle; capture unlocks a minute into the game.
    /// </summary>
    static void ConquestPoints()
    {
        foreach (float x in new[] { -25f, 25f })
        {
            // Points at x = ±25 on the middle line z = 0, named by their side.
            var point = MapEntity<ConquestPoint>("ConquestPoint" + (x < 0 ? "Left" : "Right"), Team.Neutral, new Vector3(x, 0f, 0f), typeof(ConquestPointMasterController), typeof(ConquestPointSlaveController));
            point.conquestType = ConquestPointType.ConquestPoint;
            // Capture takes 10 s and locks for 30 s afterwards; startCaptureTime of 60 s matches
            // the summary's one minute.
            point.maxCaptureTime = 10f;
            point.captureLockTime = 30f;
            point.startCaptureTime = 60f;
            point.skillBoostName = "ConquestBoost";
            point.gameObject.AddComponent<AudioEntityEmpty>();
            var effects = Child(point.gameObject, "ConquestVFX").AddComponent<ConquestVFX>();
            effects.westPrefabOnCapture = Art("ConquestWestOnCapture");
            effects.eastPrefabOnCapture = Art("ConquestEastOnCapture");
            effects.westPrefabCaptured = Art("ConquestWestCaptured");
            effects.eastPrefabCaptured = Art("ConquestEastCaptured");
        }
    }

    /// <summary>
    /// A neutral monster between the lanes on each side, leaving a drop when it dies.
    /// </summary>
    static void Monsters()
    {
        // Monsters at (±30, 0, 15), on the East half of the map for both sides.
        foreach (float x in new[] { -30f, 30f })
        {
            var monster = MapEntity<Monster>("Monster" + (x < 0 ? "Left" : "Right"), Team.Neutral, new Vector3(x, 0f, 15f), typeof(MonsterMasterController), typeof(MonsterSlaveController));
            monster.baseName = "Dragon";
            var drops = monster.gameObject.AddComponent<Drops>();
            drops.itemName = "GreenHealingPotionNormal";
            // Loads the prefab registered under DropPrefabName; the cast and GetComponent assume
            // RegisterUnitPrefabs ran first.
            drops.chestPrefab = ((GameObject)Resources.Load(DropPrefabName)).GetComponent<Drop>();
        }
    }

    // ---- the prefabs of the units the maps spawn ----

    const string DropPrefabName = "Drop";

    static string MinionPrefabName(bool ranged, Team team)
    {
        // For example, ranged East gives "MinionRangeEast" and melee West gives "MinionMeleeWest",
        // using the enum's name.
        return "Minion" + (ranged ? "Range" : "Melee") + team;
    }

    static Worker WorkerPrefab(Team team)
    {
        return ((GameObject)Resources.Load("Worker" + team)).GetComponent<Worker>();
    }

    static Minion MinionPrefab(bool ranged, Team team)
    {
        // Loads by the same name RegisterUnitPrefabs registers, so the two cannot drift apart.
        return ((GameObject)Resources.Load(MinionPrefabName(ranged, team))).GetComponent<Minion>();
    }

    static void RegisterUnitPrefabs()
    {
        foreach (Team team in new[] { Team.West, Team.East })
        {
            foreach (bool ranged in new[] { false, true })
            {
                // The factory runs later, so it reads these per-iteration copies rather than the
                // loop variables.
                bool isRanged = ranged;
                Team minionTeam = team;
                Engine.RegisterPrefab(MinionPrefabName(ranged, team), () =>
                {
                    var go = new GameObject(MinionPrefabName(isRanged, minionTeam));
                    Minion minion = go.AddComponent<Minion>();
                    minion.awakeTeam = minionTeam;
                    // Four skins cover the two kinds and two teams; for example, melee East gives
                    // MinionMeeleEast.
                    minion.SkinType = isRanged
                        ? (minionTeam == Team.West ? SkinType.MinionRangeWest : SkinType.MinionRangeEast)
                        : (minionTeam == Team.West ? SkinType.MinionMeeleWest : SkinType.MinionMeeleEast);
                    go.AddComponent<MinionMasterController>();
                    go.AddComponent<MinionSlaveController>();
                    MainRendererOf(go);
                    return go;
                });
            }
        }
        foreach (Team team in new[] { Team.West, Team.East })
        {
            // Copied for the same reason as the minion locals: the factory runs later.
            Team workerTeam = team;
            Engine.RegisterPrefab("Worker" + team, () =>
            {
                var go = new GameObject("Worker" + workerTeam);
                Worker worker = go.AddComponent<Worker>();
                worker.awakeTeam = workerTeam;
                worker.SkinType = SkinType.Worker;
                go.AddComponent<WorkerMasterController>();
                go.AddComponent<WorkerSlaveController>();
                MainRendererOf(go);
                return go;
            });
        }
        Engine.RegisterPrefab(DropPrefabName, () =>
        {
            var go = new GameObject(DropPrefabName);
            go.AddComponent<Drop>();
            go.AddComponent<DropMasterController>();
            MainRendererOf(go);
            return go;
        });
        // Each skin is registered as a blank model through Art and also loaded at once.
        foreach (string skin in new[] { "SkinTower", "SkinTowerDestroyed", "SkinMinionMelee/West", "SkinMinionMelee/East", "SkinMinionRange/West",
            "SkinMinionRange/East", "SkinWitchDoctorWest", "SkinWitchDoctorEast" })
            Art(skin);
        // The dragon's model plays its clips by state.
        AnimatedArt<DragonAnimationController>("SkinMonster/Dragon", "Idle", "Run", "Attack", "Cast", "Dead");
        // The unit packages' factories load "Bullet" when they run, so it is registered before
        // them.
        Engine.RegisterPrefab("Bullet", () => new GameObject("Bullet").AddComponent<BulletEffect>().gameObject);
        foreach (string package in UnitPackages)
        {
            string packageName = package;
            Engine.RegisterPrefab(packageName, () =>
            {
                var pack = new GameObject(packageName).AddComponent<EntityDataPackage>();
                // A 1 by 1 texture stands in for the icon.
                pack.icon = new Texture2D(1, 1);
                pack.bullet = ((GameObject)Resources.Load("Bullet")).GetComponent<BulletEffect>();
                return pack.gameObject;
            });
        }
    }

    /// <summary>
    /// The art packages of the units, loaded by the init data's dataPackage names: a blank icon and
    /// a blank bullet.
    /// </summary>
    static readonly string[] UnitPackages =
    {
        "Geralt", "Succubus", "Troll", "Sorceress", "Assassin", "Operator", "MinionMelee", "MinionRange", "Tower", "Base", "HealingTower", "ConquestPoint", "Vendor", "Chest", "Dragon", "Siege", "Activator", "CommanderWest", "CommanderEast",
    };

    /// <summary>
    /// A blank model, loaded by name, that plays its clips with the animation controller T.
    /// </summary>
    static T AnimatedArt<T>(string name, params string[] clips) where T : GeneratedAnimationController
    {
        GameObject model = Art(name).gameObject;
        model.AddComponent<Animation>();
        T controller = model.AddComponent<T>();
        // The clips are set by name through reflection, so T must have a public instance field
        // called animationClips. GetField returns null otherwise, and the SetValue call then
        // throws.
        typeof(T).GetField("animationClips").SetValue(controller, clips);
        return controller;
    }

    /// <summary>
    /// Art that is not here, loaded by name: a blank model that draws nothing.
    /// </summary>
    static Transform Art(string name)
    {
        // Only the factory is registered here; the model is built when the load on the last line
        // asks for the name.
        Engine.RegisterPrefab(name, () =>
        {
            var go = new GameObject(name);
            // A mesh renderer with no mesh, so the model draws nothing but still has a material.
            go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse"));
            go.AddComponent<ClickableObject>();
            return go;
        });
        // Loads the name just registered and returns its transform, used by callers as a prefab
        // reference.
        return ((GameObject)Resources.Load(name)).transform;
    }
}
