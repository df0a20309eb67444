/*
 * Minimap panel. A coroutine waits for the scene's MinimapScreener and its rendered texture, then
 * displays that texture. Clicks on the map are turned into a world point for the camera to look
 * at. The settings button opens the options panel. OnMapClick does nothing until the screener has
 * been found.
 */
using System.Collections;
using Assets._Client;
using Assets._Manager;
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

        IEnumerator MapCheck()
        {
            // Polls once a second until a screener exists, then waits once a second, still inside
            // the loop, until its texture is set. The texture is assigned only after both waits
            // have ended.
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

        /// <summary>
        /// A click on the map shows that place of the map: the camera leaves the hero and looks
        /// there. The East team's map is turned round.
        /// </summary>
        public void OnMapClick(dfControl control, dfMouseEventArgs mouseEvent)
        {
            if (minimapScreener == null || CameraController.instance == null)
                return;
            Rect rect = map.GetScreenRect();
            // Normalises the click to 0..1 across the map's screen rect, converting y between
            // screen conventions; a click at the centre of the rect gives (0.5, 0.5).
            Vector2 onMap = new Vector2((mouseEvent.Position.x - rect.x) / rect.width, 1f - (UnityEngine.Screen.height - mouseEvent.Position.y - rect.y) / rect.height);
            if (PlayerManager.instance.LocalHeroTeam == Team.East)
                onMap = Vector2.one - onMap;
            // Ground point equals mapLeftBot plus that fraction of mapSize. For example,
            // left-bottom (-100, -100), size (200, 200) and fraction (0.25, 0.5) give (-50, 0, 0).
            Vector3 point = new Vector3(minimapScreener.mapLeftBot.x + onMap.x * minimapScreener.mapSize.x, 0f,
                minimapScreener.mapLeftBot.y + onMap.y * minimapScreener.mapSize.y);
            lastMinimapClickTime = Time.time;
            // The centering state is saved before the next call clears the camera's target entity.
            wasHeroCentering = CameraController.instance.CharacterCentering;
            CameraController.instance.SetCenteringOnEntity(null, 0f);
            CameraController.instance.LookAtPoint(point);
            mouseEvent.Use();
        }

        public void OnSettingsClick(dfControl control, dfMouseEventArgs mouseEvent)
        {
            PersistentSingleton<GUIManager>.instance.GameLayout.HUDOptions.Show();
        }
    }
}
