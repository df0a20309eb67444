// Stand-in for the game's matchmaking server, reached in the stand-in server program
// (stubs/Servers) when PROGRAM_SERVERS names it: a session's calls go there as frames of plain
// values (ServerLink.Values), and the server's messages come back into the session's queue.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ServerLink;

namespace Matchmaking
{
    public partial class MatchmakingServer
    {
        private Session ConnectRemote()
        {
            Session session = new Session(this);
            session.OpenLink(Address);
            return session;
        }

        /// <summary>
        /// Serves one session of another process over the link, on the calling thread, until the
        /// link ends; the session is then closed, which cancels its search.
        /// </summary>
        public static void ServeLink(Link link, Dictionary<string, object> hello)
        {
            Session session = Get(hello["Address"] as string).Connect();
            session.forward = message =>
            {
                try
                {
                    link.Send(ToWire(message));
                }
                catch (IOException)
                {
                }
            };
            object value;
            while (link.TryReceive(out value))
            {
                List<object> call = (List<object>)value;
                switch ((string)call[0])
                {
                    case "RequestRoom":
                        List<object> friends = call[2] as List<object>;
                        session.RequestRoom(FromWire(call[1]), friends == null ? null : friends.Select(FromWire).ToArray(), (string)call[3], (string)call[4], (bool)call[5]);
                        break;
                    case "JoinParty":
                        session.JoinParty(FromWire(call[1]), (string)call[2]);
                        break;
                    case "Cancel":
                        session.Cancel();
                        break;
                }
            }
            session.Close();
        }

        private static PlayerEntry FromWire(object value)
        {
            List<object> entry = (List<object>)value;
            return new PlayerEntry { Id = (int)entry[0], Name = (string)entry[1], UserId = (int)entry[2] };
        }

        private static Dictionary<string, object> ToWire(Message message)
        {
            return new Dictionary<string, object>
            {
                { "Kind", message.Kind }, { "Operation", message.Operation }, { "Status", message.Status },
                { "WaitTimeInSeconds", message.WaitTimeInSeconds }, { "GameId", message.GameId },
                { "ServerAddress", message.ServerAddress }, { "RoomName", message.RoomName }, { "Map", message.Map },
                { "Tag", message.Tag }, { "FirstTeam", message.FirstTeam }, { "SecondTeam", message.SecondTeam }
            };
        }

        private static Message MessageFromWire(Dictionary<string, object> d)
        {
            return new Message
            {
                Kind = (string)d["Kind"], Operation = (string)d["Operation"], Status = (string)d["Status"],
                WaitTimeInSeconds = (int)d["WaitTimeInSeconds"], GameId = (string)d["GameId"],
                ServerAddress = (string)d["ServerAddress"], RoomName = (string)d["RoomName"], Map = (string)d["Map"],
                Tag = (string)d["Tag"], FirstTeam = (int[])d["FirstTeam"], SecondTeam = (int[])d["SecondTeam"]
            };
        }

        public partial class Session
        {
            private Link link;
            private bool remote;
            internal Action<Message> forward;

            internal void OpenLink(string address)
            {
                remote = true;
                try
                {
                    link = Link.Open(new Dictionary<string, object> { { "Server", "matchmaking" }, { "Address", address } },
                        value => Send(MessageFromWire((Dictionary<string, object>)value)), null);
                }
                catch (IOException)
                {
                    link = null;
                }
            }

            /// <summary>A call to the server program; when it can't be reached, the answer says no server is available.</summary>
            private void Call(params object[] call)
            {
                try
                {
                    if (link == null)
                        throw new IOException("no link");
                    link.Send(call.ToList());
                }
                catch (IOException)
                {
                    Send(new Message { Kind = "RequestReturn", Operation = (string)call[0], Status = "EAllProviderServersNotAvailable" });
                }
            }

            private static List<object> Entry(PlayerEntry player)
            {
                return new List<object> { player.Id, player.Name, player.UserId };
            }
        }
    }
}
