/*
 * Rates the connection from two inputs. UpdateStats is called with a packet's server timestamp,
 * and Update checks how long ago the last packet came and whether the device has internet.
 * UpdateStats takes one delay sample per frame. Every 30 samples it turns them into Lag, Jitter, a
 * Status and a new interpolation target, which later calls approach in fixed steps on
 * NetworkManager. Status and NetworkType raise their events only when the value actually changes.
 */
using Assets._Debug;
using Assets._Network.Codes;
using Assets._Network.Photon;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets._Network.Tools
{
    [System.Serializable]
    public class ConnectionQualityAssesment
    {
        private const int DisconnectWarningTimeoutInSeconds = 2;
        /// <summary>
        /// Both timeouts are multiplied by 1000 and compared in milliseconds. They are checked
        /// against the silence since the last packet and against the measured Lag.
        /// </summary>
        private const int FinalDisconnectTimeoutInSeconds = 60; //player may reconnect before finall disconnect

        /// <summary>
        /// Per-batch state: the raw samples, their sum and their count. All three are reset
        /// together once a batch of 30 is evaluated.
        /// </summary>
        private List<int> _measurementsInLastSession = new List<int>();
        private int _totalLagInLastSession;
        private int _measurementsCountInLastSession;
        private double _lastPacketLocalTime;
        private ConnectionQuality _status;
        private NetworkReachability _networkType;
        /// <summary>
        /// Frame number of the last accepted sample, so at most one sample is taken per frame.
        /// </summary>
        private int lastUpdateFrameCount;
        public PhotonGame photonInstance;

        public ConnectionQualityAssesment()
        {
            Lag = 0;
            Jitter = 0;
            _status = ConnectionQuality.Disconnected;
        }

        public delegate void StatusChangedEvent(ConnectionQuality status, ConnectionQuality prevStatus);
        public delegate void ConnectionChangedEvent(NetworkReachability networkType, NetworkReachability prevNetworkType);

        public event StatusChangedEvent StatusChanged;
        public event ConnectionChangedEvent ConnectionChanged;

        /// <summary>
        /// Measures the time since the last packet in milliseconds. For example, 3.5 s of silence
        /// gives 3500, which is above 2000, so Status becomes Interrupted. Above 60000, or with no
        /// internet, Status becomes Disconnected and the method returns before the network type is
        /// checked. Update never raises Status to a better value; only a later batch in UpdateStats
        /// does.
        /// </summary>
        public void Update()
        {
            var timeFromLastPacketReceived = (int)((NetworkManager.CurrentTime - _lastPacketLocalTime) * 1000);
            if (timeFromLastPacketReceived > FinalDisconnectTimeoutInSeconds * 1000 || Application.internetReachability == NetworkReachability.NotReachable)
            {
                Status = ConnectionQuality.Disconnected;
                return;
            }
            else if (timeFromLastPacketReceived > DisconnectWarningTimeoutInSeconds * 1000)
            {
                Status = ConnectionQuality.Interrupted;
            }
            if (Application.internetReachability != NetworkType)
            {
                NetworkType = Application.internetReachability;
            }
        }

        private int newInterpolationLag = NetworkManager.InterpolationTimeLagInMilliseconds;
        public void UpdateStats(int lastPacketServerTime)
        {
            // Stamped before the per-frame guard, so every packet refreshes Update's silence timer
            // even when its sample is skipped.
            _lastPacketLocalTime = NetworkManager.CurrentTime;
            if (lastUpdateFrameCount == Time.frameCount) //do it only once per frame
                return;
            lastUpdateFrameCount = Time.frameCount;
            int localTimeNow = Singleton<NetworkManager>.instance.ServerTimeInMilliSeconds;
            // Drops samples whose packet timestamp is ahead of the local server time.
            if (localTimeNow - lastPacketServerTime < 0) return;
            _measurementsInLastSession.Add(localTimeNow - lastPacketServerTime);
            _totalLagInLastSession += (localTimeNow - lastPacketServerTime);
            _measurementsCountInLastSession++;
            // Moves the global interpolation lag toward newInterpolationLag. It goes up 32 ms when
            // the target is more than 18 above, and down 24 ms when the target is more than 40
            // below; otherwise it is left alone. For example, target 160 with current 100 steps to
            // 132, then 164, then stops.
            if (newInterpolationLag > NetworkManager.InterpolationTimeLagInMilliseconds + 18)
            {
                NetworkManager.InterpolationTimeLagInMilliseconds += 32;
            }
            else if (newInterpolationLag + 40< NetworkManager.InterpolationTimeLagInMilliseconds)
            {
                NetworkManager.InterpolationTimeLagInMilliseconds -= 24;
            }


            //update lag measurements every batchSize measurements
            const int batchSize = 30;
            if (_measurementsCountInLastSession >= batchSize)
            {
                int mean = _totalLagInLastSession / _measurementsCountInLastSession;
                // Sum of squared deviations from the integer mean; Jitter is its population
                // standard deviation. For example, samples split evenly between 40 and 60 give
                // mean 50 and Jitter 10.
                int sqDef = _measurementsInLastSession.Select((int i) => i - mean).Select((int deviation) => deviation * deviation).Sum();
                Lag = mean;
                Jitter = (int)Mathf.Sqrt((float)sqDef / _measurementsCountInLastSession);
                if (Lag > FinalDisconnectTimeoutInSeconds * 1000)
                {
                    Status = ConnectionQuality.Disconnected;
                }
                else if (Lag > DisconnectWarningTimeoutInSeconds * 1000)
                {
                    Status = ConnectionQuality.Interrupted;
                }
                else if (Lag > 160 || Jitter > 60)
                {
                    Status = ConnectionQuality.Weak;
                }
                else if (Lag > 50)
                {
                    Status = ConnectionQuality.Good;
                }
                else
                {
                    Status = ConnectionQuality.Excellent;
                }
                // The new target is 100 ms plus Lag plus Jitter, kept within 67 to 800. Lag 50 and
                // Jitter 10 give 160.
                newInterpolationLag = Mathf.Clamp(100 + Lag + Jitter,67,800);
                _totalLagInLastSession = 0;
                _measurementsCountInLastSession = 0;
                _measurementsInLastSession.Clear();
            }
        }
        private int _lag;
        /// <summary>
        /// Until a nonzero batch Lag is stored, this returns half the Photon round-trip time, or 0
        /// without photonInstance. Jitter falls back the same way to the round-trip variance.
        /// </summary>
        public int Lag
        {
            get
            {
                if (_lag != 0)
                    return _lag;
                return photonInstance != null ? photonInstance.loadBalancingPeer.RoundTripTime / 2 : 0;
            }
            private set
            {
                _lag = value;
            }
        }

        private int _jitter;
        public int Jitter
        {
            get
            {
                if (_jitter != 0)
                    return _jitter;
                return photonInstance != null ? photonInstance.loadBalancingPeer.RoundTripTimeVariance : 0;
            }
            private set 
            {
                _jitter = value;
            }
        }

        public ConnectionQuality Status
        {
            get { return _status; }
            private set
            {

                if (_status != value)
                {
                    var prevStatus = _status;
                    _status = value;
                    OnStatusChanged(_status, prevStatus);

                }
                else
                {
                    _status = value;
                }
            }
        }
        protected virtual void OnStatusChanged(ConnectionQuality status, ConnectionQuality prevStatus)
        {
            var handler = StatusChanged;
            if (handler != null)
                handler(status, prevStatus);
        }


        public NetworkReachability NetworkType
        {
            get { return _networkType; }
            set
            {

                if (_networkType != value)
                {
                    var prevNetworkType = _networkType;
                    _networkType = value;
                    OnNetworkTypeChanged(_networkType, prevNetworkType);
                    _networkType = value;
                }

            }
        }
        protected virtual void OnNetworkTypeChanged(NetworkReachability networkType, NetworkReachability prevNetworkType)
        {
            var handler = ConnectionChanged;
            if (handler != null)
                handler(networkType, prevNetworkType);
        }

        /// <summary>
        /// The middle figure is the current interpolation lag minus Lag; each figure is padded to
        /// three digits.
        /// </summary>
        public string Stats
        {
            get { return string.Format("lag/lerp/jitter: {0:000}/{1:000}/{2:000}", Lag, NetworkManager.InterpolationTimeLagInMilliseconds - Lag, Jitter); }
        }

        public BufferState Buffer { get; set; }
    }
}
