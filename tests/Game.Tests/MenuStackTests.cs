/*
 * Unit-tests UIMenuManager.GoToMenu and the parent and child rules of UIMenu in a scene built
 * through Engine, with no full game run. The constructor resets the engine and the static
 * UIMenuManager.Current, adds the manager objects and subscribes to onGoToMenu. Tests that need
 * menus call Layout, which builds MainMenu with NewsMenu and PlayMenu as children and maps only
 * two menu types. The "Engine" collection keeps xUnit from running these tests in parallel with
 * others that share the static engine state.
 */
using System.Collections.Generic;
using _GUI._Daikon.Core;
using _GUI._Daikon.Layout;
using _GUI._Daikon.Menu;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The rules of the menu tree and of UIMenuManager.GoToMenu.</summary>
    [Collection("Engine")]
    public class MenuStackTests
    {
        /// <summary>
        /// These are set only by Layout and stay null in tests that don't call it.
        /// </summary>
        UIMenu main, news, play;
        /// <summary>
        /// Collects every type passed to onGoToMenu. xUnit creates a new instance for each test, so
        /// the list starts empty each time.
        /// </summary>
        readonly List<UIMenuType> told = new List<UIMenuType>();

        public MenuStackTests()
        {
            Engine.Reset();
            // Current is static, so it is cleared to keep a menu left open by another test out of
            // this one.
            UIMenuManager.Current = null;
            Engine.BuildScene(() =>
            {
                new GameObject("GameStateManager").AddComponent<GameStateManager>();
                new GameObject("GameStates").AddComponent<GameStates>().stateItems = new GameStateItem[0];
                new GameObject("UIMenuManager").AddComponent<UIMenuManager>();
                new GameObject("GUIManager").AddComponent<GUIManager>();
            });
            UIMenuManager.onGoToMenu += told.Add;
        }

        void Layout()
        {
            Engine.BuildScene(() =>
            {
                var layout = new GameObject("MenuLayout").AddComponent<UIMenuLayout>();
                main = Menu(layout.gameObject, "MainMenu");
                news = Menu(main.gameObject, "NewsMenu");
                play = Menu(main.gameObject, "PlayMenu");
                // With news as the initial child, bringing in main shows news first.
                main.InitialChild = news;
                // Only MainMenu and PlayMenu are mapped. NewsMenu is reached only as main's
                // initial child, and ShopMenu is deliberately absent.
                layout.menuItems = new[]
                {
                    new UIMenuItem { Type = UIMenuType.MainMenu, Menu = main },
                    new UIMenuItem { Type = UIMenuType.PlayMenu, Menu = play },
                };
                GUIManager.instance.MenuLayout = layout;
            });
        }

        static UIMenu Menu(GameObject parent, string name)
        {
            var go = new GameObject(name);
            go.transform.parent = parent.transform;
            // Every panel starts hidden, so the visibility asserts reflect only what GoToMenu and
            // BringIn did.
            go.AddComponent<dfPanel>().Hide();
            return go.AddComponent<UIMenu>();
        }

        [Fact]
        public void WithoutAMenuLayoutNothingOpensButListenersAreTold()
        {
            // With no MenuLayout set, GoToMenu returns null and sets no current menu, but
            // listeners still hear about the request.
            Assert.Null(UIMenuManager.GoToMenu(UIMenuType.MainMenu));
            Assert.Null(UIMenuManager.Current);
            Assert.Equal(new[] { UIMenuType.MainMenu }, told);
        }

        [Fact]
        public void AMenuBroughtInShowsItsInitialChildAndASiblingReplacesIt()
        {
            Layout();
            Assert.Same(main, UIMenuManager.GoToMenu(UIMenuType.MainMenu));
            Assert.True(news.IsVisible);
            Assert.Same(news, main.CurrentChild);

            var changes = new List<string>();
            main.onChildMenuChange += (from, to) => changes.Add(from.name + ">" + to.name);
            // PlayMenu is a sibling of NewsMenu under main, so going to it switches main's child
            // and raises the change event exactly once.
            UIMenuManager.GoToMenu(UIMenuType.PlayMenu);

            Assert.True(play.IsVisible);
            Assert.False(news.IsVisible);
            Assert.Equal(new[] { "NewsMenu>PlayMenu" }, changes);
            Assert.Same(play, UIMenuManager.Current.Menu);
        }

        [Fact]
        public void AMenuTypeTheLayoutLacksLeavesNoCurrentMenu()
        {
            Layout();
            UIMenuManager.GoToMenu(UIMenuType.MainMenu);

            // A type with no entry returns null and clears Current, even though MainMenu was open
            // before.
            Assert.Null(UIMenuManager.GoToMenu(UIMenuType.ShopMenu));
            Assert.Null(UIMenuManager.Current);
        }

        [Fact]
        public void DismissingAParentHidesItsChildSoTheNextBringInStartsFromTheInitialChild()
        {
            Layout();
            UIMenuManager.GoToMenu(UIMenuType.PlayMenu);
            // Dismissing main hides its current child, play, and the next BringIn starts again
            // from news.
            main.Dismiss();
            Assert.False(play.IsVisible);

            main.BringIn();
            Assert.Same(news, main.CurrentChild);
            Assert.True(news.IsVisible);
        }
    }
}
