using System.Collections.Generic;

namespace Galmetec.ServerEngine.Client.Communication
{
    /// <summary>
    /// The one seam between the client library and the backend: a request is a service name, a
    /// method name and named arguments; the answer is a dictionary holding "Result" or "Error".
    /// Arguments and answers are plain values only: null, bool, int, long, double, string,
    /// List&lt;object&gt; and Dictionary&lt;string, object&gt;.
    /// </summary>
    public interface IServerTransport
    {
        Dictionary<string, object> Send(string service, string method, Dictionary<string, object> arguments);
    }
}
