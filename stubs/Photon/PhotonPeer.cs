// Stand-in for ExitGames.Client.Photon.PhotonPeer (Photon client library): queues operations and hands them to the in-process room server (Loopback/RoomServer.cs), or to the one in the stand-in server program when PROGRAM_SERVERS names it (Loopback/RemoteRoom.cs); answers and events come back through Service().
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon.Loopback;

namespace ExitGames.Client.Photon
{
    public partial class PhotonPeer
    {
        private readonly Queue<object> incoming = new Queue<object>();
        private readonly Queue<OperationRequest> outgoing = new Queue<OperationRequest>();
        private RoomServer.Connection connection;
        private int lastSendTime = -1;
        private int lastServerTime;

        public PhotonPeer(ConnectionProtocol protocolType)
        {
            UsedProtocol = protocolType;
            DebugOut = DebugLevel.ERROR;
            TimePingInterval = 1000;
            DisconnectTimeout = 10000;
            SentCountAllowance = 5;
            ChannelCount = 2;
        }

        public PhotonPeer(IPhotonPeerListener listener, ConnectionProtocol protocolType) : this(protocolType)
        {
            if (listener == null)
            {
                throw new Exception("listener cannot be null");
            }
            Listener = listener;
        }

        public IPhotonPeerListener Listener { get; protected set; }

        public ConnectionProtocol UsedProtocol { get; private set; }

        public DebugLevel DebugOut { get; set; }

        public PeerStateValue PeerState { get; private set; }

        public string ServerAddress { get; private set; }

        public int TimePingInterval { get; set; }

        public int DisconnectTimeout { get; set; }

        public int SentCountAllowance { get; set; }

        public byte ChannelCount { get; set; }

        public int RoundTripTime { get; private set; }

        public int RoundTripTimeVariance { get; private set; }

        /// <summary>
        /// The room server's clock while connected; after a disconnect, the last value read.
        /// </summary>
        public int ServerTimeInMilliSeconds
        {
            get
            {
                if (PeerState == PeerStateValue.Connected)
                {
                    lastServerTime = Clock();
                }
                return lastServerTime;
            }
        }

        public static bool RegisterType(Type customType, byte code, SerializeMethod serializeMethod, DeserializeMethod constructor)
        {
            return Protocol.TryRegisterType(customType, code, serializeMethod, constructor);
        }

        /// <summary>
        /// Starts connecting; the Connect status arrives through Service(). False if the peer is
        /// not disconnected or the address is empty.
        /// </summary>
        public virtual bool Connect(string serverAddress, string applicationName)
        {
            if (PeerState != PeerStateValue.Disconnected)
            {
                Report(DebugLevel.WARNING, "Connect() can't be called if peer is not Disconnected. Not connecting.");
                return false;
            }
            if (string.IsNullOrEmpty(serverAddress))
            {
                Report(DebugLevel.ERROR, "Connect() failed: no server address.");
                return false;
            }
            ServerAddress = serverAddress;
            PeerState = PeerStateValue.Connecting;
            lock (incoming)
            {
                incoming.Clear();
            }
            outgoing.Clear();
            if (ServerLink.Link.Enabled)
            {
                OpenRemote(serverAddress, applicationName);
                return true;
            }
            connection = RoomServer.Instance.Accept(this, serverAddress, applicationName);
            EnqueueIncoming(StatusCode.Connect);
            return true;
        }

        public virtual void Disconnect()
        {
            if (PeerState == PeerStateValue.Disconnected || PeerState == PeerStateValue.Disconnecting)
            {
                return;
            }
            PeerState = PeerStateValue.Disconnecting;
            outgoing.Clear();
            lock (incoming)
            {
                incoming.Clear();
            }
            CloseConnection();
            EnqueueIncoming(StatusCode.Disconnect);
        }

        public virtual void FetchServerTimestamp()
        {
            lastServerTime = Clock();
        }

        public virtual void Service()
        {
            while (DispatchIncomingCommands())
            {
            }
            while (SendOutgoingCommands())
            {
            }
        }

        /// <summary>Sends every queued operation to the room server. False when nothing is left.</summary>
        public virtual bool SendOutgoingCommands()
        {
            if (PeerState != PeerStateValue.Connected || (connection == null && remote == null))
            {
                return false;
            }
            bool sent = false;
            while (outgoing.Count > 0 && (connection != null || remote != null))
            {
                OperationRequest request = outgoing.Dequeue();
                if (remote != null)
                {
                    SendRemote(request);
                }
                else
                {
                    connection.Receive(request);
                }
                sent = true;
            }
            if (sent)
            {
                lastSendTime = Clock();
            }
            // This stub always returns false, because the loop above hands over every queued
            // operation in one call; the library's version returns true while commands are still
            // waiting to be sent.
            return false;
        }

        /// <summary>Hands one received status, response or event to the listener. True if it did.</summary>
        public virtual bool DispatchIncomingCommands()
        {
            object item;
            lock (incoming)
            {
                if (incoming.Count == 0)
                {
                    return false;
                }
                item = incoming.Dequeue();
            }
            MeasureRoundTrip();
            if (item is StatusCode)
            {
                StatusCode status = (StatusCode)item;
                if (status == StatusCode.Connect)
                {
                    PeerState = PeerStateValue.Connected;
                    FetchServerTimestamp();
                }
                else if (status == StatusCode.Disconnect)
                {
                    PeerState = PeerStateValue.Disconnected;
                    connection = null;
                    remote = null;
                }
                Listener.OnStatusChanged(status);
            }
            else if (item is OperationResponse)
            {
                Listener.OnOperationResponse((OperationResponse)item);
            }
            else if (item is EventData)
            {
                Listener.OnEvent((EventData)item);
            }
            return true;
        }

        public virtual bool OpCustom(byte customOpCode, Dictionary<byte, object> customOpParameters, bool sendReliable)
        {
            return OpCustom(customOpCode, customOpParameters, sendReliable, 0, false);
        }

        public virtual bool OpCustom(byte customOpCode, Dictionary<byte, object> customOpParameters, bool sendReliable, byte channelId)
        {
            return OpCustom(customOpCode, customOpParameters, sendReliable, channelId, false);
        }

        public virtual bool OpCustom(byte customOpCode, Dictionary<byte, object> customOpParameters, bool sendReliable, byte channelId, bool encrypt)
        {
            OperationRequest request = new OperationRequest { OperationCode = customOpCode, Parameters = customOpParameters };
            return OpCustom(request, sendReliable, channelId, encrypt);
        }

        /// <summary>
        /// Queues the operation with a copy of its parameters, made as sending would make it. False
        /// when not connected, when the channel does not exist, or when a value can't be serialized.
        /// </summary>
        public virtual bool OpCustom(OperationRequest operationRequest, bool sendReliable, byte channelId, bool encrypt)
        {
            if (PeerState != PeerStateValue.Connected)
            {
                Report(DebugLevel.ERROR, "Cannot send op: " + operationRequest.OperationCode + " Not connected. PeerState: " + PeerState);
                return false;
            }
            if (channelId >= ChannelCount)
            {
                Report(DebugLevel.ERROR, "Cannot send op: Selected channel (" + channelId + ")>= channelCount (" + ChannelCount + ").");
                return false;
            }
            if (encrypt)
            {
                Report(DebugLevel.ERROR, "Cannot send op: encryption is not established.");
                return false;
            }
            Dictionary<byte, object> parameters;
            try
            {
                parameters = Protocol.CopyParameters(operationRequest.Parameters);
            }
            catch (Exception e)
            {
                Report(DebugLevel.ERROR, "Cannot send op: " + operationRequest.OperationCode + ". " + e.Message);
                return false;
            }
            // sendReliable and channelId change nothing about delivery in this stub: every
            // operation goes out in queue order. The library sends unreliable operations without
            // resends and keeps a separate sequence for each channel.
            outgoing.Enqueue(new OperationRequest { OperationCode = operationRequest.OperationCode, Parameters = parameters });
            return true;
        }

        internal virtual void EnqueueIncoming(object item)
        {
            lock (incoming)
            {
                incoming.Enqueue(item);
            }
        }

        /// <summary>The room server ended the connection: statuses DisconnectByServer, then Disconnect.</summary>
        internal virtual void DisconnectedByServer()
        {
            connection = null;
            remote = null;
            outgoing.Clear();
            PeerState = PeerStateValue.Disconnecting;
            EnqueueIncoming(StatusCode.DisconnectByServer);
            EnqueueIncoming(StatusCode.Disconnect);
        }

        private void CloseConnection()
        {
            if (remote != null)
            {
                ServerLink.Link closing = remote;
                remote = null;
                closing.Close();
            }
            if (connection != null)
            {
                RoomServer.Connection closing = connection;
                connection = null;
                closing.Close();
            }
        }

        private void MeasureRoundTrip()
        {
            if (lastSendTime < 0)
            {
                return;
            }
            // This stub measures a sample as the time from the last send to the next dispatched
            // item, where the library measures from the server's acknowledgements. Example: a 40
            // ms first sample sets 40 and variance 20; a later 48 ms sample gives diff 8, so
            // RoundTripTime becomes 41 and variance 17.
            int sample = Clock() - lastSendTime;
            lastSendTime = -1;
            if (RoundTripTime == 0 && RoundTripTimeVariance == 0)
            {
                RoundTripTime = sample;
                RoundTripTimeVariance = sample / 2;
                return;
            }
            int diff = sample - RoundTripTime;
            RoundTripTime += diff / 8;
            RoundTripTimeVariance += (Math.Abs(diff) - RoundTripTimeVariance) / 4;
        }

        private void Report(DebugLevel level, string message)
        {
            if (Listener != null && DebugOut >= level)
            {
                Listener.DebugReturn(level, message);
            }
        }
    }
}
