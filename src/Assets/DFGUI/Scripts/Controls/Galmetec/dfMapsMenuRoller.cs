using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.DFGUI.Scripts.Controls.Galmetec
{
    /// <summary>
    /// The play menu's map list: keeps one of the map buttons under it selected and reports each
    /// change through MapChanged. Start picks up the buttons again (UIMapManager calls it after
    /// rebuilding them), selects the first in render order and unlocks the list; Lock keeps the
    /// selection fixed until then.
    /// </summary>
    public class dfMapsMenuRoller : MonoBehaviour
    {
        public event Action<UIPlayMenuMapButton> MapChanged;

        private List<UIPlayMenuMapButton> mapButtons = new List<UIPlayMenuMapButton>();
        private UIPlayMenuMapButton selectedMap;
        private bool locked;

        public void Start()
        {
            locked = false;
            selectedMap = null;
            mapButtons = GetComponentsInChildren<UIPlayMenuMapButton>().ToList();
            mapButtons.Sort();

            if (mapButtons.Count > 0)
            {
                Select(mapButtons[0]);
            }
        }

        public void Lock()
        {
            locked = true;
        }

        /// <summary>
        /// Selects the map button whose dfButton this is. Ignored while locked and for the map
        /// already selected.
        /// </summary>
        public void SelectNewMap(dfButton button)
        {
            if (locked || button == null)
            {
                return;
            }

            UIPlayMenuMapButton mapButton = mapButtons.FirstOrDefault(b => b != null && b.Button == button)
                                            ?? button.GetComponent<UIPlayMenuMapButton>();
            if (mapButton == null || mapButton == selectedMap)
            {
                return;
            }

            Select(mapButton);
        }

        private void Select(UIPlayMenuMapButton mapButton)
        {
            if (selectedMap != null)
            {
                selectedMap.Deselect();
            }

            selectedMap = mapButton;
            mapButton.Select();

            if (MapChanged != null)
            {
                MapChanged(mapButton);
            }
        }
    }
}
