// Stand-in for the Photon realtime servers, reached in the stand-in server program (stubs/Servers)
// when PROGRAM_SERVERS names it: the peer's side sends its operations there, and the program's side
// hands them to the room server it holds, sending the answers and events back. Frames are plain
// values (ServerLink.Values); operations' parameters travel as Protocol's bytes.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using ExitGames.Client.Photon.Loopback;
using ServerLink;

namespace ExitGames.Client.Photon
{
    public partial class PhotonPeer
    {
        private static readonly Stopwatch localClock = Stopwatch.StartNew();
        private Link remote;
        private long serverClockOffset = long.MinValue;

        /// <summary>
        /// Milliseconds of the room server's clock: in this process its own; in the server
        /// program, the last clock it sent, carried on by this process's clock.
        /// </summary>
        private int Clock()
        {
            if (serverClockOffset == long.MinValue)
            {
                return RoomServer.Clock();
            }
            return (int)(localClock.ElapsedMilliseconds + serverClockOffset);
        }

        /// <summary>
        /// Connects to the room server in the server program; Connect arrives with its first
        /// frame, or ExceptionOnConnect and Disconnect when it can't be reached.
        /// </summary>
        private void OpenRemote(string serverAddress, string applicationName)
        {
            Dictionary<string, object> hello = new Dictionary<string, object>
            {
                { "Server", "photon" }, { "Address", serverAddress }, { "Application", applicationName }
            };
            Link link;
            try
            {
                link = Link.Open(hello, null, null);
            }
            catch (System.IO.IOException e)
            {
                Report(DebugLevel.ERROR, e.Message);
                EnqueueIncoming(StatusCode.ExceptionOnConnect);
                EnqueueIncoming(StatusCode.Disconnect);
                return;
            }
            remote = link;
            link.StartReading(frame => ReceiveRemote(link, frame), () =>
            {
                if (remote == link)
                {
                    DisconnectedByServer();
                }
            });
        }

        private void SendRemote(OperationRequest request)
        {
            try
            {
                remote.Send(new Dictionary<string, object>
                {
                    { "Operation", (int)request.OperationCode }, { "Parameters", Protocol.Serialize(request.Parameters) }
                });
            }
            catch (System.IO.IOException)
            {
            }
        }

        private void ReceiveRemote(Link link, object value)
        {
            Dictionary<string, object> frame = (Dictionary<string, object>)value;
            serverClockOffset = Math.Max(serverClockOffset, (int)frame["Clock"] - localClock.ElapsedMilliseconds);
            if (remote != link)
            {
                return;
            }
            object kind;
            frame.TryGetValue("Kind", out kind);
            switch (kind as string)
            {
                case "Hello":
                    EnqueueIncoming(StatusCode.Connect);
                    break;
                case "Response":
                    EnqueueIncoming(new OperationResponse
                    {
                        OperationCode = (byte)(int)frame["Operation"],
                        ReturnCode = (short)(int)frame["ReturnCode"],
                        DebugMessage = frame["DebugMessage"] as string,
                        Parameters = (Dictionary<byte, object>)Protocol.Deserialize((byte[])frame["Parameters"])
                    });
                    break;
                case "Event":
                    EnqueueIncoming(new EventData
                    {
                        Code = (byte)(int)frame["Code"],
                        Parameters = (Dictionary<byte, object>)Protocol.Deserialize((byte[])frame["Parameters"])
                    });
                    break;
                case "Disconnect":
                    remote = null;
                    link.Close();
                    DisconnectedByServer();
                    break;
            }
        }
    }
}

namespace ExitGames.Client.Photon.Loopback
{
    public partial class RoomServer
    {
        /// <summary>
        /// Serves one peer of another process over the link, on the calling thread, until the
        /// link ends; then the peer's connection is closed as a peer's disconnect closes it.
        /// </summary>
        public static void ServeLink(Link link, Dictionary<string, object> hello)
        {
            LinkedPeer peer = new LinkedPeer(link);
            Connection connection = Instance.Accept(peer, hello["Address"] as string, hello["Application"] as string);
            peer.Send("Hello", null);
            object value;
            while (link.TryReceive(out value))
            {
                Dictionary<string, object> frame = (Dictionary<string, object>)value;
                connection.Receive(new OperationRequest
                {
                    OperationCode = (byte)(int)frame["Operation"],
                    Parameters = (Dictionary<byte, object>)Protocol.Deserialize((byte[])frame["Parameters"])
                });
            }
            connection.Close();
        }

        /// <summary>The room server's side of a peer in another process: what it is sent goes over the link.</summary>
        private class LinkedPeer : PhotonPeer
        {
            private readonly Link link;

            public LinkedPeer(Link link) : base(ConnectionProtocol.Tcp)
            {
                this.link = link;
            }

            internal override void EnqueueIncoming(object item)
            {
                OperationResponse response = item as OperationResponse;
                EventData data = item as EventData;
                if (response != null)
                {
                    Send("Response", new Dictionary<string, object>
                    {
                        { "Operation", (int)response.OperationCode }, { "ReturnCode", (int)response.ReturnCode },
                        { "DebugMessage", response.DebugMessage }, { "Parameters", Protocol.Serialize(response.Parameters) }
                    });
                }
                else if (data != null)
                {
                    Send("Event", new Dictionary<string, object> { { "Code", (int)data.Code }, { "Parameters", Protocol.Serialize(data.Parameters) } });
                }
            }

            internal override void DisconnectedByServer()
            {
                Send("Disconnect", null);
                link.Close();
            }

            public void Send(string kind, Dictionary<string, object> frame)
            {
                frame = frame ?? new Dictionary<string, object>();
                frame["Kind"] = kind;
                frame["Clock"] = RoomServer.Clock();
                try
                {
                    link.Send(frame);
                }
                catch (System.IO.IOException)
                {
                }
            }
        }
    }
}
