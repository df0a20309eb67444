using System;

namespace Galmetec.ServerEngine.Client.Threading
{
    /// <summary>
    /// One service call: TaskMethod runs off the main thread (it usually calls a service and
    /// returns its answer), then Callback gets that answer on the main thread, when the game calls
    /// AsyncCallManager.RunNextCallback. A failed TaskMethod gives the callback a null result and
    /// leaves the exception in Exception.
    /// </summary>
    public class AsyncTask
    {
        public Func<object> TaskMethod { get; set; }

        public Action<object, AsyncTask> Callback { get; set; }

        /// <summary>What TaskMethod returned; null until it is done or when it failed.</summary>
        public object Result { get; internal set; }

        /// <summary>What TaskMethod threw, if it threw.</summary>
        public Exception Exception { get; internal set; }

        /// <summary>True once TaskMethod has returned or thrown.</summary>
        public bool IsCompleted { get; internal set; }

        /// <summary>True once Callback has been run (or there was none to run).</summary>
        public bool IsCallbackDone { get; internal set; }

        /// <summary>
        /// Runs TaskMethod on the calling thread and keeps its result or exception.
        /// </summary>
        internal void Execute()
        {
            try
            {
                Result = TaskMethod != null ? TaskMethod() : null;
            }
            catch (Exception e)
            {
                Result = null;
                Exception = e;
            }
            finally
            {
                IsCompleted = true;
            }
        }

        internal void RunCallback()
        {
            IsCallbackDone = true;
            if (Callback != null)
                Callback(Result, this);
        }
    }
}
