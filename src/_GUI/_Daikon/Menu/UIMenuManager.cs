/*
 * Static entry point for switching menus. GoToMenu notifies onGoToMenu listeners, looks up the
 * layout item for the requested menu type and calls BringIn on its menu. That item is stored in
 * Current. Current is cleared when the game state becomes LoadingGame and when the registered
 * singleton is destroyed.
 */
using Assets._Debug;
using System;

namespace _GUI._Daikon.Menu
{
    public class UIMenuManager : PersistentSingleton<UIMenuManager>
    {
        ///-------------------------------------------------------------------------
        public static _GUI._Daikon.Layout.UIMenuItem Current;

        public static event Action<_GUI._Daikon.Core.UIMenuType> onGoToMenu;

        ///-------------------------------------------------------------------------
        void Start()
        {
            PersistentSingleton<GameStateManager>.instance.onStateChanged += OnStateChanged;
        }

        ///-------------------------------------------------------------------------
        void OnStateChanged(GameStateType obj)
        {
            if (obj == GameStateType.LoadingGame)
            {
                Current = null;
            }
        }

        ///-------------------------------------------------------------------------
        public static Core.UIMenu GoToMenu(_GUI._Daikon.Core.UIMenuType type)
        {
            if (onGoToMenu != null)
            {
                // A throwing listener is logged instead of stopping the menu switch. Because the
                // whole multicast call is wrapped, listeners after the failing one in the
                // invocation list are skipped.
                try
                { onGoToMenu(type); }
                catch (Exception ex) { UnityEngine.Debug.LogError(ex); }
            }

            // With no menu layout loaded, navigation is a no-op that returns null, and Current
            // keeps its previous value.
            if (PersistentSingleton<GUIManager>.instance.MenuLayout == null)
                return null;

            Current = PersistentSingleton<GUIManager>.instance.MenuLayout.GetUIMenuItem(type);
            // The assert reports a missing menu type; the null check below still returns null
            // instead of calling BringIn on nothing.
            DebugManager.Assert(Current != null, "No " + type + " menu found!");

            if (Current == null)
                return null;

            Current.Menu.BringIn();

            return Current.Menu;
        }

        ///-------------------------------------------------------------------------
        public static _GUI._Daikon.Layout.UIMenuItem GetUIMenuItem(_GUI._Daikon.Core.UIMenuType type)
        {
            // Linear search that returns the first item of the given type. Unlike GoToMenu, it
            // does not check the layout for null.
            foreach (_GUI._Daikon.Layout.UIMenuItem item in PersistentSingleton<GUIManager>.instance.MenuLayout.menuItems)
            {
                if (item.Type == type)
                {
                    return item;
                }
            }
            return null;
        }

        ///-------------------------------------------------------------------------
        public static _GUI._Daikon.Layout.UIMenuItem GetUIMenuItem(_GUI._Daikon.Core.UIMenu menu)
        {
            foreach (_GUI._Daikon.Layout.UIMenuItem item in PersistentSingleton<GUIManager>.instance.MenuLayout.menuItems)
            {
                if (item.Menu == menu)
                {
                    return item;
                }
            }
            return null;
        }

        protected override void OnDestroy()
        {
            // Only the registered singleton clears the static state, so destroying a duplicate
            // instance leaves Current and the subscription alone.
            if (PersistentSingleton<UIMenuManager>.instance == this)
            {
                Current = null;

                if (PersistentSingleton<GameStateManager>.instance != null)
                {
                    PersistentSingleton<GameStateManager>.instance.onStateChanged -= OnStateChanged;
                }

            }

            base.OnDestroy();
        }
    }
}
