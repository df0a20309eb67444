/*
 * Each region gets a background thread that times a request to its status URL and writes the
 * result into its RegionInfo. The caller waits on every thread and then keeps the region with the
 * lowest time.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Threading;
using Assets._Debug;

namespace Assets._Network.Tools
{
    /// <summary>
    /// Simple component that tests server connection and detects best region for the player.
    /// </summary>
    public class RegionSelector : Singleton<RegionSelector>
    {
        public class RegionInfo
        {
            public string TestUrl;
            public Thread TestThread;
            public Regions Region;
            /// <summary>
            /// double.MaxValue marks a region that has not answered, so it loses to any measured
            /// time.
            /// </summary>
            public double RequestTime = double.MaxValue;

            public RegionInfo(Regions regionEnum, string url)
            {
                Region = regionEnum;
                TestUrl = url;
                RequestTime = double.MaxValue;
                TestThread = null;
            }
        }

        private RegionInfo selectedRegion;

        public Action<RegionInfo> onRegionDetermined;
        private object region_lock = new object();


        private RegionInfo TestRegions()
        {
            var servers = new System.Collections.Generic.List<RegionInfo> {
                new RegionInfo(Regions.US,"http://static-useast2.regions.example/status/matchmaking"),
                new RegionInfo(Regions.EU,"http://static-euwest.regions.example/status/matchmaking"),
            };

            foreach (var info in servers)
            {
                // Copied into a local so that each thread's lambda captures its own RegionInfo.
                var current = info;
                current.TestThread = new Thread(() => current.RequestTime = TestSpeed(current.TestUrl)) { IsBackground = true };
                current.TestThread.Start();
            }

            foreach (RegionInfo server in servers)
            {
                // Waits at most 10 s on each thread in turn.
                server.TestThread.Join(10000);
            }

            RegionInfo chosenServer = null;
            // Strict less-than keeps the earlier region on a tie. If every region failed, all are
            // MaxValue and the first in the list wins.
            foreach (RegionInfo server in servers)
            {
                if (chosenServer == null || server.RequestTime < chosenServer.RequestTime)
                {
                    chosenServer = server;
                }
            }

            return chosenServer ?? servers.First();
        }

        /// <summary>
        /// Makes up to four attempts, each with a 2000 ms timeout. Returns the elapsed milliseconds
        /// of the first successful response, including the time to create the request, or
        /// double.MaxValue if all four fail.
        /// </summary>
        private static double TestSpeed(string url)
        {
            for (int i = 0; i < 4; i++)
            {
                try
                {
                    Stopwatch stopwatch = Stopwatch.StartNew();
                    var webRequest = (HttpWebRequest)WebRequest.Create(url);
                    webRequest.Timeout = 2000;
                    var response = (HttpWebResponse)webRequest.GetResponse();
                    stopwatch.Stop();
                    return stopwatch.Elapsed.TotalMilliseconds;
                }
                catch (Exception)
                {
                    //ignored
                }
            }
            return double.MaxValue;
        }
    }
}
