/*
 * Passes each request directly to the in-process backend's Handle and returns its answer
 * unchanged; a missing backend fails as an unreachable server.
 */
using System.Collections.Generic;
using System.IO;

namespace Galmetec.ServerEngine.Client.Communication
{
    /// <summary>
    /// Talks to the backend stand-in running in this process (stubs/GameServer).
    /// </summary>
    public class InProcessTransport : IServerTransport
    {
        public Dictionary<string, object> Send(string service, string method, Dictionary<string, object> arguments)
        {
            GameServer.BackendServer server = GameServer.BackendServer.Default;
            // ServerConnection.Send turns this IOException into a ServiceException with
            // ConnectionError.
            if (server == null)
                throw new IOException("The game server can't be reached.");
            return server.Handle(service, method, arguments);
        }
    }
}
