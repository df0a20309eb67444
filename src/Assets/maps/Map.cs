/*
 * Serializable description of one playable map: its name, type, game mode, scene, localization key
 * and matchmaking flag.
 */
using UnityEngine;
using System;

namespace Assets.maps
{
    [Serializable]
    public class Map
    {
        public string mapName;
        public MapType mapType;
        public GameMode gameMode;
        public string mapSceneName;
        public string localizationKey;
        public bool isMatchMakingMap;
    }
}
