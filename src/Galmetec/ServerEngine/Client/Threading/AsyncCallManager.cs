using System;
using System.Collections.Generic;
using System.Threading;

namespace Galmetec.ServerEngine.Client.Threading
{
    /// <summary>
    /// Runs service tasks in the order they were added, one after another, on a worker thread,
    /// and hands their callbacks back to the thread that calls RunNextCallback (the game's main
    /// thread, through ServiceCallbackManager). Callbacks come back in the order the tasks were
    /// added, one per RunNextCallback call.
    /// </summary>
    public class AsyncCallManager
    {
        /// <summary>
        /// The manager made last. Model classes (UserProfile, Inventory) queue their own refreshes
        /// on it; with no manager their calls run at once on the calling thread.
        /// </summary>
        public static AsyncCallManager Current { get; private set; }

        /// <summary>
        /// How long RunNextCallback waits for the oldest task still running before it gives up
        /// until its next call. The wait keeps the order of answers fixed from frame to frame.
        /// </summary>
        public static int CallbackWaitMilliseconds = 10000;

        readonly object sync = new object();
        readonly Queue<AsyncTask> toRun = new Queue<AsyncTask>();
        readonly Queue<AsyncTask> waitingForCallback = new Queue<AsyncTask>();
        Thread worker;

        public AsyncCallManager()
        {
            Current = this;
        }

        public void AddTask(AsyncTask task)
        {
            if (task == null)
                throw new ArgumentNullException("task");
            lock (sync)
            {
                toRun.Enqueue(task);
                waitingForCallback.Enqueue(task);
                if (worker == null)
                {
                    worker = new Thread(Work);
                    worker.IsBackground = true;
                    worker.Name = "Galmetec service calls";
                    worker.Start();
                }
                Monitor.PulseAll(sync);
            }
        }

        void Work()
        {
            while (true)
            {
                AsyncTask task;
                lock (sync)
                {
                    while (toRun.Count == 0)
                        Monitor.Wait(sync);
                    task = toRun.Dequeue();
                }
                task.Execute();
                lock (sync)
                    Monitor.PulseAll(sync);
            }
        }

        /// <summary>
        /// Runs the callback of the oldest task, once that task is done. Does nothing when no task
        /// waits. Returns true when a callback was run.
        /// </summary>
        public bool RunNextCallback()
        {
            AsyncTask task;
            lock (sync)
            {
                if (waitingForCallback.Count == 0)
                    return false;
                task = waitingForCallback.Peek();
                if (!task.IsCompleted)
                    Monitor.Wait(sync, CallbackWaitMilliseconds);
                if (!task.IsCompleted)
                    return false;
                waitingForCallback.Dequeue();
            }
            task.RunCallback();
            return true;
        }

        /// <summary>
        /// Queues a call on the current manager, or runs it and its callback at once when there is
        /// none (tools and tests without the game's ServiceCallbackManager).
        /// </summary>
        public static void Run(Func<object> taskMethod, Action<object, AsyncTask> callback)
        {
            AsyncTask task = new AsyncTask();
            task.TaskMethod = taskMethod;
            task.Callback = callback;
            AsyncCallManager manager = Current;
            if (manager != null)
            {
                manager.AddTask(task);
            }
            else
            {
                task.Execute();
                task.RunCallback();
            }
        }
    }
}
