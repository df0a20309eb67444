using System;

namespace Galmetec.ServerEngine.Client.Communication
{
    /// <summary>
    /// The backend answered with an error code, or could not be reached.
    /// </summary>
    public class ServiceException : Exception
    {
        public const string ConnectionError = "CONNECTION_ERROR";
        public const string SessionError = "SESSION_ERROR";
        public const string WrongLogin = "WRONG_LOGIN";

        public ServiceException(string code, Exception inner = null)
            : base(code, inner)
        {
            Code = code;
        }

        public string Code { get; private set; }
    }
}
