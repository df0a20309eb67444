/*
 * Tracks a restore run: the set of strings still pending, whether a run is active and whether it
 * had errors. Start and Stop both empty the set and reset the counters.
 */
using System.Collections.Generic;

namespace Assets._GUI._Daikon.Menu.Shop
{
    public class RestoreState
    {
        public bool isRestoring;
        public bool restoreHadErrors;
        /// <summary>
        /// Counts successful Adds since the last Start or Stop and is not lowered by Remove. It
        /// keeps the total queued while Count keeps what is left: adding a, a, b gives 2, and
        /// removing a leaves Count at 1.
        /// </summary>
        public int toRestoreCount = 0;
        private HashSet<string> toRestore = new HashSet<string>();

        public bool Add(string item)
        {
            bool b = toRestore.Add(item);
            if (b)
            {
                ++toRestoreCount;
            }
            return b;
        }

        public bool Remove(string product)
        {
            return toRestore.Remove(product);
        }

        public int Count
        {
            get { return toRestore.Count; }
        }
        public void Start()
        {
            isRestoring = true;
            toRestore.Clear();
            restoreHadErrors = false;
            toRestoreCount = 0;
        }

        public void Stop()
        {
            isRestoring = false;
            toRestore.Clear();
            restoreHadErrors = false;
            toRestoreCount = 0;
        }
    }
}
