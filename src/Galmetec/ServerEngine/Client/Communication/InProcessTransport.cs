using System.Collections.Generic;

namespace Galmetec.ServerEngine.Client.Communication
{
    /// <summary>
    /// Talks to the backend stand-in running in this process (stubs/GameServer).
    /// </summary>
    public class InProcessTransport : IServerTransport
    {
        public Dictionary<string, object> Send(string service, string method, Dictionary<string, object> arguments)
        {
            return GameServer.BackendServer.Default.Handle(service, method, arguments);
        }
    }
}
