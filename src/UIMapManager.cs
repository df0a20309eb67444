/*
 * Builds the scrollable list of map buttons for a play menu from a list of map names, and sends
 * button clicks to the map roller on the same object. RefreshMaps matches each name to a MapPrefab
 * entry for its texture, takes the map data from MapManager, and signals that it has finished
 * through the static onMapsRefreshed. Start must have run before RefreshMaps, because Start caches
 * the scroll panel that RefreshMaps uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class UIMapManager : Singleton<UIMapManager> {
    /// <summary>
    /// Static, so a listener needs no reference to the instance. It is invoked once at the end of
    /// each RefreshMaps.
    /// </summary>
    public static Action onMapsRefreshed;

    [SerializeField]
    public List<MapPrefab> AvailableMaps;

    /// <summary>
    /// Holds the buttons created by the last RefreshMaps, so their click handlers can be removed on
    /// the next rebuild.
    /// </summary>
    private List<UIPlayMenuMapButton> MapActiveButtons = new List<UIPlayMenuMapButton>();
    private dfScrollPanel scrollPanel;
    private UIPlayMenuMapButton currentMap;
    public GameObject MapButtonPrefab;
    public GameObject MapDivider;
    [HideInInspector]
    public Assets.DFGUI.Scripts.Controls.Galmetec.dfMapsMenuRoller mapRoller;
    private dfControl control;

    void Start() {
        scrollPanel = GetComponent<dfScrollPanel>();
        mapRoller = GetComponent<Assets.DFGUI.Scripts.Controls.Galmetec.dfMapsMenuRoller>();
    }

    /// <summary>
    /// Looks up the dfControl on first read and caches it. A value set here replaces the cached
    /// one.
    /// </summary>
    public dfControl Control {
        get {
            if (this.control == null) {
                this.control = GetComponent<dfControl>();
            }
            return control;
        }
        set {
            control = value;
        }
    }

    public void RefreshMaps(List<string> maps) {
        // Handlers are detached before the panel is cleared, so the old buttons stop calling
        // OnMapClick.
        foreach (var map in MapActiveButtons) {
            map.Button.onClick -= OnMapClick;
        }

        scrollPanel.Clear();
        MapActiveButtons.Clear();

        bool first = true;

        // A divider goes before every name after the first, so three names give two dividers.
        foreach (string mapType in maps) {
            if (!first) {
                scrollPanel.AddPrefab(MapDivider);
            }
            else {
                first = false;
            }

            // A name with no MapPrefab entry gets no button.
            MapPrefab map = AvailableMaps.FirstOrDefault(a => a.MapName == mapType);

            if (map == null) {
                continue;
            }

            var buttonControl = scrollPanel.AddPrefab(MapButtonPrefab);
            var button = buttonControl.GetComponent<UIPlayMenuMapButton>();

            MapActiveButtons.Add(button);

            Assets.maps.Map mapInfo = Assets.maps.MapManager.instance.GetMap(map.MapName);

            button.Initialize(mapInfo, map.Texture);

            button.Button.onClick += OnMapClick;
        }

        // Resets the vertical scroll to the top and keeps the horizontal position.
        scrollPanel.ScrollPosition = new Vector2(scrollPanel.ScrollPosition.x, 0f);

        // Runs the roller's Start again once the new buttons exist.
        GetComponent<Assets.DFGUI.Scripts.Controls.Galmetec.dfMapsMenuRoller>().Start();

        if (onMapsRefreshed != null) {
            onMapsRefreshed();
        }
    }

    void OnMapClick(dfButton obj) {
        mapRoller.SelectNewMap(obj);
    }
}

[Serializable]
public class MapPrefab {
    [SerializeField]
    public string MapName;
    [SerializeField]
    public Texture2D Texture;
}
