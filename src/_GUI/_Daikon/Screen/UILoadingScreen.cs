/*
 * A single shared loading screen used for both menu loads and match loads. SetPlayers fills the
 * game-loading layout that matches the screen's aspect ratio. Show(LoadingType) shows the
 * preloader and, for a game load, that same layout, while a menu load hides both layouts and
 * clears the map name. After a game load, Hide delays the actual hide by one frame.
 */
using _GUI._Daikon.Core;
using Assets;
using Assets._Client;
using P31.QuickGame;
using System.Collections;
using System.Collections.Generic;

using System;

using UnityEngine;
using Object = UnityEngine.Object;
using Debug = UnityEngine.Debug;


namespace _GUI._Daikon.Screen
{
    public class UILoadingScreen : UIElement
    {
        public enum LoadingType
        {
            LoadingMenu,
            LoadingGame
        }
        
        public static UILoadingScreen instance;
        public dfControl preloader;
        public dfLabel MapName;
        public GameObject PlayerChampionPrefab;
        public UIGameLoadingScreen gameLoadingScreen43;
        public UIGameLoadingScreen gameLoadingScreen169;
        private ICollection<IPlayer> players;
        /// <summary>
        /// Stays at its default, LoadingMenu, until Show(LoadingType) sets it; Hide reads it to
        /// decide whether to delay.
        /// </summary>
        private LoadingType currentType;

        protected override void Start()
        {
            instance = this;
            base.Start();
            // currentType is still LoadingMenu here, so this hide takes effect at once.
            Hide();
        }

        private void OnDestroy()
        {
            instance = null;
        }

        public void SetPlayers(ICollection<IPlayer> _players)
        {
            players = _players;
            // A width-to-height ratio of 1.5 or more selects the 16:9 layout; for example,
            // 1920×1080 gives 1.78. A 1024×768 screen gives 1.33 and selects the 4:3 layout. Show
            // makes the same choice, so the filled layout is the one shown while the resolution
            // stays the same.
            float aspectRatio = (float)UnityEngine.Screen.width / UnityEngine.Screen.height;
            
            if (aspectRatio >= 1.5f)
            {
                gameLoadingScreen169.Setup(_players);
            }
            else
            {
                gameLoadingScreen43.Setup(_players);
            }
        }

        public void SetLoadingTargetName(string name)
        {
            MapName.Text = name;
        }

        public void Show(LoadingType type)
        {
            Show();
            preloader.Show();
            currentType = type;
            switch (type)
            {
                    case LoadingType.LoadingMenu:
                        gameLoadingScreen43.Hide();
                        gameLoadingScreen169.Hide();
                        MapName.Text = string.Empty;
                        break;
                    case LoadingType.LoadingGame:
                        float aspectRatio = (float)UnityEngine.Screen.width / UnityEngine.Screen.height;
                        if (aspectRatio >= 1.5f)
                        {
                            gameLoadingScreen169.Show();    
                        }
                        else
                        {
                            gameLoadingScreen43.Show();                        
                        }
                        break;
            }
        }

        public override void Hide()
        {
            if (currentType == LoadingType.LoadingGame)
            {
                // After a game load the real hide waits one frame inside a coroutine.
                StartCoroutine(HideWithDelay());
            }
            else
            {
                base.Hide();
            }
        }

        private IEnumerator HideWithDelay()
        {
            yield return null;
            BaseHide();
        }

        /// <summary>
        /// Calls UIElement's Hide directly, skipping the override above so the delayed path does
        /// not start another coroutine.
        /// </summary>
        private void BaseHide()
        {
            base.Hide();
        }

        public void HidePreloader()
        {
            preloader.Hide();
        }
    }
}
