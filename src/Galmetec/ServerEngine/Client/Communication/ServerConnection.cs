using System;
using System.Collections.Generic;

namespace Galmetec.ServerEngine.Client.Communication
{
    /// <summary>
    /// Sends the services' requests through the current transport (by default the in-process
    /// backend stand-in, or the one in the stand-in server program when PROGRAM_SERVERS names it).
    /// The session token, when there is one, goes with every request.
    /// </summary>
    public static class ServerConnection
    {
        static IServerTransport transport = DefaultTransport();

        public static IServerTransport Transport
        {
            get { return transport; }
            set { transport = value ?? DefaultTransport(); }
        }

        static IServerTransport DefaultTransport()
        {
            return ServerLink.Link.Enabled ? (IServerTransport)new LinkedTransport() : new InProcessTransport();
        }

        /// <summary>
        /// Returns the answer's result. Throws ServiceException with the error code when the
        /// backend answered an error or could not be reached; a session error is also reported to
        /// SessionHelper.
        /// </summary>
        public static object Send(string service, string method, Dictionary<string, object> arguments)
        {
            Dictionary<string, object> args = arguments != null ? new Dictionary<string, object>(arguments) : new Dictionary<string, object>();
            string token = SessionHelper.SessionToken;
            if (token != null && !args.ContainsKey("SessionToken"))
                args["SessionToken"] = token;

            Dictionary<string, object> answer;
            try
            {
                answer = Transport.Send(service, method, args);
            }
            catch (Exception e)
            {
                throw new ServiceException(ServiceException.ConnectionError, e);
            }
            if (answer == null)
                throw new ServiceException(ServiceException.ConnectionError);

            object error;
            if (answer.TryGetValue("Error", out error) && error != null)
            {
                string code = error.ToString();
                if (code == ServiceException.SessionError)
                    SessionHelper.ReportSessionError();
                throw new ServiceException(code);
            }
            object result;
            answer.TryGetValue("Result", out result);
            return result;
        }
    }
}
