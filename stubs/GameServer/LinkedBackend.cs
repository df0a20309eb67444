// Stand-in for the game's backend server, reached in the stand-in server program (stubs/Servers)
// when PROGRAM_SERVERS names it: each request (service, method, arguments) and its answer travel as
// a frame of plain values (ServerLink.Values), answered by the server held there.
using System.Collections.Generic;
using System.IO;
using ServerLink;

namespace GameServer
{
    public partial class BackendServer
    {
        static Link link;
        static readonly object linkSync = new object();

        /// <summary>
        /// Sends a request to the server in the server program and returns its answer. Throws
        /// IOException when the program can't be reached.
        /// </summary>
        public static Dictionary<string, object> HandleLinked(string service, string method, Dictionary<string, object> arguments)
        {
            lock (linkSync)
            {
                if (link == null)
                    link = Link.Open(new Dictionary<string, object> { { "Server", "backend" } }, null, null);
                try
                {
                    return (Dictionary<string, object>)link.Call(new List<object> { service, method, arguments });
                }
                catch (IOException)
                {
                    link = null;
                    throw;
                }
            }
        }

        /// <summary>Answers the requests of another process over the link, on the calling thread, until the link ends.</summary>
        public static void ServeLink(Link client, Dictionary<string, object> hello)
        {
            object value;
            while (client.TryReceive(out value))
            {
                var request = (List<object>)value;
                BackendServer server = Default;
                Dictionary<string, object> answer = server == null
                    ? new Dictionary<string, object> { { "Unreachable", true } }
                    : server.Handle((string)request[0], (string)request[1], (Dictionary<string, object>)request[2]);
                client.Send(answer);
            }
        }
    }
}
