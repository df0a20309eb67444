/*
 * Checks how GameStateManager moves between the states listed by a GameStates component. Each test
 * resets the engine and builds a scene with one manager and three RecordingState items, two of
 * which share the MainMenu type. Every RecordingState appends each hook it runs to one static
 * list, and a test clears that list just before the step it inspects. The constructor also
 * subscribes to onStateChanged, so the type of each switch is captured in order. Together the
 * tests cover the exit and enter order, forced re-entry, the single live manager, item lookup and
 * the out-of-game types.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class RecordingState : GameState
    {
        /// <summary>
        /// Static, so it gathers the calls of every RecordingState in the scene in one sequence; it
        /// outlives each test instance, which is why the constructor clears it.
        /// </summary>
        public static readonly List<string> Calls = new List<string>();

        /// <summary>
        /// Also records incomingStateType while the new state enters, so the test sees it holds the
        /// target type then (MainMenu) and is back to None once the switch ends.
        /// </summary>
        public override void EnterLogic() { base.EnterLogic(); Calls.Add(name + ".EnterLogic:" + GameStateManager.incomingStateType); }
        public override void ExitLogic() { base.ExitLogic(); Calls.Add(name + ".ExitLogic"); }
        public override void EnterGUI() { base.EnterGUI(); Calls.Add(name + ".EnterGUI"); }
        public override void ExitGUI() { base.ExitGUI(); Calls.Add(name + ".ExitGUI"); }
        protected override void RegisterLogicEvents() { Calls.Add(name + ".RegisterLogic"); }
        protected override void UnregisterLogicEvents() { Calls.Add(name + ".UnregisterLogic"); }
        protected override void RegisterGUIEvents() { Calls.Add(name + ".RegisterGUI"); }
        protected override void UnregisterGUIEvents() { Calls.Add(name + ".UnregisterGUI"); }
    }

    /// <summary>
    /// xUnit runs the tests of one collection one after another, which is needed because Engine and
    /// the static call list are shared by every test.
    /// </summary>
    [Collection("Engine")]
    public class GameStateManagerTests
    {
        readonly List<GameStateType> changed = new List<GameStateType>();

        public GameStateManagerTests()
        {
            // Reset comes before building the scene so that manager statics left by the previous
            // test do not carry over.
            Engine.Reset();
            RecordingState.Calls.Clear();
            Engine.BuildScene(() =>
            {
                new GameObject("GameStateManager").AddComponent<GameStateManager>();
                var states = new GameObject("GameStates").AddComponent<GameStates>();
                // Two items of type MainMenu: lookup by type is expected to return the first
                // (index 1), while lookup by State reference can still reach index 2.
                states.stateItems = new[]
                {
                    Item(GameStateType.Login, "login"),
                    Item(GameStateType.MainMenu, "menu"),
                    Item(GameStateType.MainMenu, "second menu"),
                };
            });
            // Subscribed after BuildScene, once GameStateManager.instance has been set by the
            // scene.
            GameStateManager.instance.onStateChanged += changed.Add;
        }

        static GameStateItem Item(GameStateType type, string name)
        {
            return new GameStateItem { Type = type, State = new GameObject(name).AddComponent<RecordingState>() };
        }

        [Fact]
        public void ASwitchLeavesTheOldStateThenEntersTheNewOneWithItsEventsRegistered()
        {
            // Login is entered first and the list cleared, so only the calls made by the switch
            // itself remain.
            GameStateManager.GoToState(GameStateType.Login);
            RecordingState.Calls.Clear();

            IGameState entered = GameStateManager.GoToState(GameStateType.MainMenu);

            // Expected order: the old state unregisters its logic events before ExitLogic, then
            // does the same for its GUI; the new state registers before each enter, and in both
            // the logic layer comes before the GUI layer.
            Assert.Equal(new[]
            {
                "login.UnregisterLogic", "login.ExitLogic", "login.UnregisterGUI", "login.ExitGUI",
                "menu.RegisterLogic", "menu.EnterLogic:MainMenu", "menu.RegisterGUI", "menu.EnterGUI",
            }, RecordingState.Calls);
            // Of the two MainMenu items, the first in array order is the one entered and returned.
            Assert.Same(GameStates.instance.stateItems[1].State, entered);
            Assert.Equal(GameStateType.MainMenu, GameStateManager.Current.Type);
            Assert.Equal(GameStateType.None, GameStateManager.incomingStateType);
            // One entry per switch, Login then MainMenu, so the Login entry comes from the first
            // GoToState call.
            Assert.Equal(new[] { GameStateType.Login, GameStateType.MainMenu }, changed);
        }

        [Fact]
        public void TheActiveStateIsReenteredOnlyWhenForced()
        {
            GameStateManager.GoToState(GameStateType.Login);
            RecordingState.Calls.Clear();

            // Asking for the active type again without forcing runs no hook at all.
            GameStateManager.GoToState(GameStateType.Login);
            Assert.Empty(RecordingState.Calls);

            // With the second argument true, the same state runs its full exit and enter sequence.
            GameStateManager.GoToState(GameStateType.Login, true);
            Assert.Contains("login.ExitLogic", RecordingState.Calls);
            Assert.Contains("login.EnterGUI", RecordingState.Calls);
        }

        [Fact]
        public void OnlyTheLiveManagerClearsTheCurrentStateWhenDestroyed()
        {
            GameStateManager.GoToState(GameStateType.Login);

            // A second manager gives way to the live one: Unity's overloaded == reports a
            // destroyed object as null, which Assert.Null would not see because it checks the
            // plain reference.
            var copy = new GameObject("copy").AddComponent<GameStateManager>();
            Assert.True(copy == null);
            Assert.NotNull(GameStateManager.Current);

            // Destroying the live instance clears Current, whereas the copy's destruction above
            // left it set.
            Object.DestroyImmediate(GameStateManager.instance.gameObject);
            Assert.Null(GameStateManager.Current);
        }

        [Fact]
        public void StateItemsAreFoundByTypeInArrayOrderAndByStateReference()
        {
            GameStateItem[] items = GameStates.instance.stateItems;

            Assert.Same(items[1], GameStates.instance.GetGameStateItem(GameStateType.MainMenu));
            // No item is listed for AfterGame, so the lookup yields null.
            Assert.Null(GameStates.instance.GetGameStateItem(GameStateType.AfterGame));
            Assert.Same(items[2], GameStates.instance.GetGameStateItem(items[2].State));
        }

        [Fact]
        public void OnlyTheMenuAndLobbyStatesCountAsOutOfGame()
        {
            var outGame = new List<GameStateType>();
            // Enum.GetValues lists values in numeric order and repeats a value for each alias
            // name, hence the Contains check and the numeric order in the expected list.
            foreach (GameStateType type in System.Enum.GetValues(typeof(GameStateType)))
            {
                if (new GameStateItem { Type = type }.IsOutGame && !outGame.Contains(type))
                    outGame.Add(type);
            }
            Assert.Equal(new[] { GameStateType.LoadingMenu, GameStateType.Login, GameStateType.MainMenu, GameStateType.RoomLobby }, outGame);
        }
    }
}
