/*
 * Exercises the two singleton bases through empty subclasses: with NewestWins a new instance
 * destroys the earlier object immediately, and with FirstWins the later copy is destroyed and the
 * first kept. Each test resets the engine, builds components on fresh GameObjects and then checks
 * the static instance and whether named objects can still be found.
 */
using UnityEngine;
using Xunit;


namespace Game.Tests
{
    public class NewestWins : Singleton<NewestWins>
    {
    }

    public class FirstWins : PersistentSingleton<FirstWins>
    {
    }

    /// <summary>
    /// Sharing the Engine collection keeps xUnit from running these tests in parallel with others
    /// that drive the same engine state.
    /// </summary>
    [Collection("Engine")]
    public class SingletonTests
    {
        public SingletonTests()
        {
            Engine.Reset();
        }

        static T Make<T>(string name) where T : Component
        {
            return new GameObject(name).AddComponent<T>();
        }

        [Fact]
        public void SingletonKeepsTheNewestAndDestroysTheEarlierObjectAtOnce()
        {
            var first = Make<NewestWins>("first");
            var second = Make<NewestWins>("second");

            // Unity's overloaded equality reports a destroyed object as null while the C#
            // reference still exists, so Assert.Null would not see the destruction.
            Assert.True(first == null);
            Assert.Same(second, NewestWins.instance);
            Assert.Null(GameObject.Find("first"));
        }

        [Fact]
        public void SingletonInstanceIsClearedOnlyWhenTheInstanceItselfIsDestroyed()
        {
            var only = Make<NewestWins>("only");
            Object.DestroyImmediate(only.gameObject);
            Assert.Null(NewestWins.instance);
        }

        [Fact]
        public void SingletonSurvivesASceneLoad()
        {
            Engine.RegisterScene("next", () => new GameObject("other"));
            var kept = Make<NewestWins>("kept");
            Application.LoadLevel("next");
            Engine.Step();

            Assert.Same(kept, NewestWins.instance);
            // Finding the object built by the next scene shows that the load really ran during the
            // step.
            Assert.NotNull(GameObject.Find("other"));
        }

        [Fact]
        public void PersistentSingletonKeepsTheFirstAndDestroysTheLaterCopy()
        {
            var first = Make<FirstWins>("first");
            var copy = Make<FirstWins>("copy");

            Assert.True(copy == null);
            Assert.Same(first, FirstWins.instance);
            Assert.NotNull(GameObject.Find("first"));
        }

        [Fact]
        public void PersistentSingletonInstanceIsClearedWhenTheLiveInstanceIsDestroyed()
        {
            var first = Make<FirstWins>("first");
            Object.DestroyImmediate(first.gameObject);
            Assert.Null(FirstWins.instance);
        }
    }
}
