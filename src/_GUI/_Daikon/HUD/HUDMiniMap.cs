using System.Collections;
using UnityEngine;

namespace _GUI._Daikon.HUD
{
    public class HUDMiniMap : HUDElement
    {
        public bool isDraggingMinimap;
        public bool isHoldingMinimap;
        public dfTextureSprite map;

        private float lastMinimapClickTime = 0;

        private MinimapScreener minimapScreener;
        private bool isInited;
        private bool wasHeroCentering;

        public bool IsInited
        {
            get { return isInited; }
            set { isInited = value; }
        }

        protected override void Start()
        {
            StartCoroutine(MapCheck());
        }

        /// <summary>
        /// Polls once a second until a MinimapScreener exists and its minmapTex is set, then puts
        /// that texture on the map sprite. If no screener ever appears, the loop keeps polling.
        /// </summary>
        IEnumerator MapCheck()
        {
            do
            {
                minimapScreener = (MinimapScreener)FindObjectOfType(typeof(MinimapScreener));
                if (minimapScreener)
                {
                    while (!minimapScreener.minmapTex)
                    {
                        yield return new WaitForSeconds(1f);
                    }
                }
                else
                {
                    yield return new WaitForSeconds(1f);
                }
            } while (minimapScreener == null);
            map.Texture = minimapScreener.minmapTex;
        }

        public void OnSettingsClick(dfControl control, dfMouseEventArgs mouseEvent)
        {
            PersistentSingleton<GUIManager>.instance.GameLayout.HUDOptions.Show();
        }
    }
}
