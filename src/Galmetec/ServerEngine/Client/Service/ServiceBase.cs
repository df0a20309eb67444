using System.Collections.Generic;
using Galmetec.ServerEngine.Client.Communication;

namespace Galmetec.ServerEngine.Client.Service
{
    /// <summary>
    /// Base of the services: each public call blocks until the server answers (run it inside an
    /// AsyncTask's TaskMethod) and returns null when the call failed; LastError then holds the
    /// error code.
    /// </summary>
    public abstract class ServiceBase
    {
        readonly string serviceName;

        protected ServiceBase(string serviceName)
        {
            this.serviceName = serviceName;
        }

        /// <summary>The error code of this service's last failed call; null after a success.</summary>
        public string LastError { get; protected set; }

        /// <summary>Sends the request; false (with LastError set) when it failed.</summary>
        protected bool TryCall(string method, Dictionary<string, object> arguments, out object result)
        {
            try
            {
                result = ServerConnection.Send(serviceName, method, arguments);
                LastError = null;
                return true;
            }
            catch (ServiceException e)
            {
                result = null;
                LastError = e.Code;
                return false;
            }
        }

        /// <summary>The result, or null when the call failed.</summary>
        protected object Call(string method, Dictionary<string, object> arguments)
        {
            object result;
            TryCall(method, arguments, out result);
            return result;
        }

        protected static Dictionary<string, object> Args(params object[] nameValues)
        {
            return Wire.Args(nameValues);
        }
    }
}
