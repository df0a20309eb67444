using System.Collections.Generic;
using System.IO;

namespace Galmetec.ServerEngine.Client.Communication
{
    /// <summary>
    /// Talks to the backend stand-in held by the stand-in server program (stubs/Servers), when
    /// PROGRAM_SERVERS names its address.
    /// </summary>
    public class LinkedTransport : IServerTransport
    {
        public Dictionary<string, object> Send(string service, string method, Dictionary<string, object> arguments)
        {
            Dictionary<string, object> answer = GameServer.BackendServer.HandleLinked(service, method, arguments);
            if (answer.ContainsKey("Unreachable"))
                throw new IOException("The game server can't be reached.");
            return answer;
        }
    }
}
