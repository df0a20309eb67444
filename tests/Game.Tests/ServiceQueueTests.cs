/*
 * Checks that ServiceCallbackManager hands queued AsyncTask results to their callbacks on the main
 * thread, in the order the tasks were added, as the engine steps. It also checks that with
 * ServiceManager.ServiceCrash set, a task is answered at once with null and never run.
 */
using System.Collections.Generic;
using System.Threading;
using Galmetec.ServerEngine.Client.Threading;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Shares the collection with the other tests that reset the static Engine, so xUnit does not
    /// run them in parallel.
    /// </summary>
    [Collection("Engine")]
    public class ServiceQueueTests
    {
        readonly ServiceCallbackManager callbacks;
        readonly List<string> answers = new List<string>();

        public ServiceQueueTests()
        {
            // Each test starts from a fresh engine with the offline flag cleared, whatever an
            // earlier test left behind.
            Engine.Reset();
            ServiceManager.ServiceCrash = false;
            callbacks = new GameObject("Services").AddComponent<ServiceCallbackManager>();
        }

        AsyncTask Task(string name, int delay = 0)
        {
            var task = new AsyncTask();
            task.TaskMethod = () =>
            {
                Thread.Sleep(delay);
                if (name == "fails")
                    throw new System.InvalidOperationException();
                return name;
            };
            // Records the result, or "null" when there is none, tagged by whether the callback ran
            // on the thread that built the test.
            task.Callback = (result, t) => answers.Add((result ?? "null") + (Thread.CurrentThread.ManagedThreadId == mainThread ? "@main" : "@worker"));
            return task;
        }

        readonly int mainThread = Thread.CurrentThread.ManagedThreadId;

        void Frames(int count)
        {
            for (int i = 0; i < count; i++)
                Engine.Step();
        }

        [Fact]
        public void AnswersComeBackOnTheMainThreadInTheOrderAskedOnePerTick()
        {
            callbacks.AddTask(Task("slow", 200));
            callbacks.AddTask(Task("fast"));
            callbacks.AddTask(Task("fails"));

            // The slow task was added first and is answered first, though the fast one finishes
            // sooner. The failing task's answer arrives later as a null result.
            Frames(3);
            Assert.Equal(new[] { "slow@main" }, answers);

            Frames(10);
            Assert.Equal(new[] { "slow@main", "fast@main", "null@main" }, answers);
        }

        [Fact]
        public void OfflineEveryRequestIsAnsweredAtOnceWithNothing()
        {
            ServiceManager.ServiceCrash = true;
            bool ran = false;
            var task = Task("never");
            task.TaskMethod = () => { ran = true; return "never"; };

            callbacks.AddTask(task);

            Assert.Equal(new[] { "null@main" }, answers);
            Frames(5);
            Assert.False(ran);
            ServiceManager.ServiceCrash = false;
        }
    }
}
