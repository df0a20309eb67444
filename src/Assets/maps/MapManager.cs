/*
 * Keeps the table of maps and drives map loading. LoadMap picks the map entry and its game-mode
 * settings, then a coroutine requests the asset bundles the level depends on, waits until every
 * bundle reports loaded, and loads the scene. After the scene is up, completion waits for the
 * scene's StaticObjectsManager if there is one; only then is IsMapLoaded set and onLoadMapFinished
 * raised. The dependency list built for each level name is cached in a dictionary, which
 * UnloadBundles later reads to release bundles. Debug console commands start solo or multiplayer
 * test maps, and lookup helpers search the maps array by type, name or scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets._Client;
using Assets._Manager;
using Assets.Scripts.Assets._Manager;
using Assets.Scripts.Account_system;
using Assets.Scripts.Assets;
using Assets.Scripts.Mini15;
using UnityEngine;

namespace Assets.maps
{
    public class MapManager : Singleton<MapManager>
    {
        #region Varibles
		/// <summary>
		/// Raised from staticObjectsManager_onLoadFinish once the scene and its static objects are
		/// ready.
		/// </summary>
		public event Action onLoadMapFinished;

		/// <summary>
		/// Written by MinimapScreener from the loaded scene's minimap settings.
		/// </summary>
		[HideInInspector]
        public Texture currentMinimap;
        [HideInInspector]
        public Vector2 currentMapSize;
        [HideInInspector]
        public Vector3 currentMapMiddle3D;
        [HideInInspector]
        public Vector2 currentMapLeftBot;
        #endregion

        /// <summary>
        /// Only the first character is used to split the dependency string, while
        /// GetAllMatchMakingMaps joins with a literal colon.
        /// </summary>
        public string MatchMakingMapsSeparator = ":";

        public Map[] maps;

		/// <summary>
		/// For each level name, the bundle names from UpdateManager's dependency string that
		/// contain that name; filled on first load and reused afterwards.
		/// </summary>
		Dictionary<string, List<string>> dependencyMapInfo = new Dictionary<string, List<string>>();

        /// <summary>
        /// False from the start of LoadMap until the finish callback runs.
        /// </summary>
        bool isMapLoaded;

        Map lastLoadedMap;

        /// <summary>
        /// Set only by the test commands; LoadMap stores it as the main scene name whenever the
        /// level name contains "test".
        /// </summary>
        string baseTestMapName;
        #region Behaviour functions
        void Start()
        {
            DebugConsole.RegisterCommand("map", TogleMapTexture);
            DebugConsole.RegisterCommand("testmap", TestMap);
			DebugConsole.RegisterCommand("testmapm", TestMapMulti);
            StartCoroutine(TryTestMap());
        }
        #endregion

        #region Public functions
        /// <summary>
        /// Returns a new list that is empty when no map has the type, in the order of the maps
        /// array.
        /// </summary>
        public List<Map> GetMaps(MapType type)
        {
            List<Map> list = new List<Map>();
	        foreach (var map in maps)
	        {
                if (map.mapType == type)
                {
                    list.Add(map);
                }
	        }
            return list;
        }

        /// <summary>
        /// First map whose mapName matches exactly (ordinal, case-sensitive), or null if there is
        /// none.
        /// </summary>
        public Map GetMap(string name)
        {
            foreach (var map in maps)
            {
                if (map.mapName == name)
                {
                    return map;
                }
            }
            return null;
        }

        public Map GetMapFromScene(string sceneName)
        {
            foreach (var map in maps)
            {
                if (map.mapSceneName == sceneName)
                {
                    return map;
                }
            }
            return null;
        }

        /// <summary>
        /// Console command: reads whether the 3x3_terrainL1 renderer is enabled and sets every
        /// child renderer of terrain_mapped to the opposite, so repeated calls flip them back and
        /// forth. Both objects must exist in the scene, because GameObject.Find returns null
        /// otherwise.
        /// </summary>
        static object TogleMapTexture(string[] strings)
        {
            if (GameObject.Find("3x3_terrainL1").renderer.enabled)
            {
                foreach (var tranform in GameObject.Find("terrain_mapped").transform)
                {
                    (tranform as Transform).renderer.enabled = false;
                }
                return "map renderer disabled!";
            }
            else
            {
                foreach (var tranform in GameObject.Find("terrain_mapped").transform)
                {
                    (tranform as Transform).renderer.enabled = true;
                }
                return "map renderer enabled!";
            }
        }

		#endregion

		public bool IsMapLoaded
		{
			get
			{
				return isMapLoaded;
			}
		}

        public Map LastLoadedMap
        {
            get { return lastLoadedMap; }
        }

        public void LoadMap(string levelName)
        {
            // Reset first so anything polling IsMapLoaded sees false until the new scene finishes.
            isMapLoaded = false;

            // A test level records the base map instead. For example, "3x3_arena_test" stores
            // baseTestMapName, which the test commands set to "3x3_arena_pvp_dm_10".
            if (Utilities.Contains(levelName, "test", StringComparison.OrdinalIgnoreCase))
            {
                StaticObjectsManager.CurrentMainSceneName = baseTestMapName;
            }
            else
            {
                StaticObjectsManager.CurrentMainSceneName = levelName;
            }

            // Substring match on the scene name, and the first hit wins. With no hit,
            // lastLoadedMap keeps whatever the previous load left.
            for (int i = 0; i < maps.Length; i++)
            {
                if (maps[i].mapSceneName.Contains(levelName))
                {
                    lastLoadedMap = maps[i];
                    break;
                }
            }

            bool found = false;
            // Only the first settings entry with the map's game mode is set up. For test levels
            // its playersStartLockTime is zeroed after Setup.
            foreach (var initData in  PersistentSingleton<InitDataManager>.instance.InGameSettings)
            {
                if (initData.gameMode == lastLoadedMap.gameMode)
                {
                    initData.Setup();
                    found = true;
                    if (Utilities.Contains(levelName, "test", StringComparison.OrdinalIgnoreCase))
                    {
                        initData.playersStartLockTime = 0f;
                    }
                    break;
                }
            }
            // A missing entry is only logged, and loading continues.
            if (!found) 
            {
                Debug.LogError("Unable to load settings for " + levelName);
            }

            Debug.Log("Loading map: " + levelName + " Game Mode: " + lastLoadedMap.gameMode);

            // The bundles load first, then the map's scene through LoadLevel.
            StartCoroutine(LoadAllBundlesAndMap(levelName));
        }

        /// <summary>
        /// Yields one frame after requesting the scene, so OnMainSceneLoaded runs once the new
        /// scene's objects can be found.
        /// </summary>
        public IEnumerator LoadLevel(string levelName)
        {
            Application.LoadLevel(levelName);
            yield return 0;
            OnMainSceneLoaded();
        }

        IEnumerator LoadAllBundlesAndMap(string levelName)
        {
            if (!dependencyMapInfo.ContainsKey(levelName))
            {
                // Example: with dependencyInfo "a_arena:b_arena:c_swamp" and level "arena", the
                // cached list holds "a_arena" and "b_arena".
                dependencyMapInfo[levelName] = UpdateManager.instance.dependencyInfo.Split(MatchMakingMapsSeparator[0]).Where(s => s.Contains(levelName)).ToList();
            }

            List<string> baseMapMaps;
            if (dependencyMapInfo.TryGetValue(levelName, out baseMapMaps))
            {
                foreach (string level in baseMapMaps)
                {
                    UpdateManager.instance.LoadBundle(level);
                }
            }
            else
            {
                UpdateManager.instance.LoadBundle(levelName);
            }

            // Polls once per frame until UpdateManager reports all requested bundles loaded; there
            // is no timeout.
            while (!UpdateManager.instance.allBundlesLoaded)
            {
                yield return 0;
            }

            // Waits for the scene load and OnMainSceneLoaded before this coroutine ends.
            yield return StartCoroutine(LoadLevel(levelName));
        }

        /// <summary>
        /// Returns the second underscore-separated part, so "3x3_arena_pvp_dm_10" gives "arena". A
        /// name without an underscore throws IndexOutOfRangeException.
        /// </summary>
        public static string GetMapBaseFolder(string levelName)
        {
            return levelName.Split('_')[1];
        }

        void OnMainSceneLoaded()
        {
            // When the scene has a StaticObjectsManager, completion is deferred to its
            // onLoadFinish event; otherwise the map counts as loaded right away.
            StaticObjectsManager staticObjectsManager = FindObjectOfType(typeof(StaticObjectsManager)) as StaticObjectsManager;

            if (staticObjectsManager)
            {
                staticObjectsManager.onLoadFinish += staticObjectsManager_onLoadFinish;
            }
            else
            {
                staticObjectsManager_onLoadFinish();
            }

            // Scales the scene's light probes down on an instantiated copy: each coefficient is
            // divided by 1.75, so 0.7 becomes 0.4.
            if (LightmapSettings.lightProbes != null)
            {
                LightmapSettings.lightProbes = Instantiate(LightmapSettings.lightProbes) as LightProbes;
                float[] values = LightmapSettings.lightProbes.coefficients;

                for (int i = 0; i < values.Length; i++)
                {
                    values[i] /= 1.75f;
                }

                LightmapSettings.lightProbes.coefficients = values;
            }
        }

        /// <summary>
        /// Public so it can serve as an event handler. It marks the map loaded and then notifies
        /// subscribers.
        /// </summary>
        public void staticObjectsManager_onLoadFinish()
        {
            isMapLoaded = true;

			if (onLoadMapFinished != null)
			{
				onLoadMapFinished();
			}

        }

        /// <summary>
        /// Uses the second underscore-separated part of the last map's scene name as the cache key.
        /// Nothing is unloaded if no map was loaded or that key was never cached.
        /// </summary>
        public void UnloadBundles()
        {
            if (lastLoadedMap == null) return;

            string mapName = lastLoadedMap.mapSceneName.Split('_')[1];

            List<string> baseMapMaps;
            if (dependencyMapInfo.TryGetValue(mapName, out baseMapMaps))
            {
                foreach (string level in baseMapMaps)
                {
                    UpdateManager.instance.UnLoadBundle(level);
                }
            }
        }

        /// <summary>
        /// Console command for a solo test. The optional second argument is a hero index; a value
        /// that fails to parse, or one at or past the Heroes length, falls back to 0.
        /// </summary>
        static object TestMap(string[] args)
        {
            int heroID = 0;
            if (args.Length > 1 && int.TryParse(args[1], out heroID))
            {
                heroID = heroID >= PersistentSingleton<InitDataManager>.instance.Heroes.Length ? 0 : heroID;
            }

            // Sets up the local player on team West in slot 1 and selects the test arena before
            // starting the game through the lobby logic.
            NetworkManager.instance.IsSoloMode = true;
            NetworkManager.instance.LocalPlayer.Name = "TestPlayer";
            NetworkManager.instance.LocalPlayer.Team = Team.West;
            NetworkManager.instance.LocalPlayer.SlotNumber = 1;
            NetworkManager.instance.LocalPlayer.HeroID = 10;
            NetworkManager.instance.LocalPlayer.CharacterName = PersistentSingleton<InitDataManager>.instance.Heroes[heroID].entityName;

            RoomLobbyLogic.Initialize();
            PersistentSingleton<GUIManager>.instance.SelectedMap = "3x3_arena_test";
            // Makes LoadMap record this scene as the main scene for the test level.
            MapManager.instance.baseTestMapName = "3x3_arena_pvp_dm_10";
            RoomLobbyLogic.instance.StartLoadGame();
            return "Test solo Map";
        }

        IEnumerator TryTestMap()
        {
            yield return new WaitForSeconds(4f);
        }

        /// <summary>
        /// Console command for a multiplayer test. It handles the hero index the same way, then
        /// creates a team deathmatch room on the first map whose scene name contains "test"; First
        /// throws if no such map exists.
        /// </summary>
        static object TestMapMulti(string[] args)
        {
            int heroID = 0;
            if (args.Length > 1 && int.TryParse(args[1], out heroID))
            {
                heroID = heroID >= PersistentSingleton<InitDataManager>.instance.Heroes.Length ? 0 : heroID;
            }
			 
			RoomLobbyLogic.Initialize();
            NetworkManager.instance.LocalPlayer.Name = "TestPlayer";
            NetworkManager.instance.LocalPlayer.CharacterName = PersistentSingleton<InitDataManager>.instance.Heroes[heroID].entityName;
            GameStateManager.GoToState(GameStateType.ConnectingRoom, false);
            MapManager.instance.baseTestMapName = "3x3_arena_pvp_dm_10";
            NetworkManager.instance.CreateRoom("testRoom", MapManager.instance.maps.Where(p => Utilities.Contains(p.mapSceneName, "test", StringComparison.OrdinalIgnoreCase)).First(), QuickgameData.RoomTag.TeamDeathmatch, true, DraftType.AllPick);
            // Once the room is joined, the callback marks the local player ready.
            NetworkManager.instance.JoinRoomCallback += instance_JoinRoomCallback;
            return "Test mulitplayer map";
        }

        static void instance_JoinRoomCallback(object oSender, System.EventArgs oEventArgs)
        {
            NetworkManager.instance.IsPlayerReady = true;
        }

        /// <summary>
        /// Example: matchmaking scenes "a_x" and "b_y" give "a_x:b_y". The result is an empty
        /// string when no map is flagged.
        /// </summary>
        public string GetAllMatchMakingMaps()
        {
            return string.Join(":",
                   maps.Where(map => map.isMatchMakingMap).Select(item => item.mapSceneName).ToArray());
        }
    }
}
