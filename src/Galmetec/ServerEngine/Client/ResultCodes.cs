namespace Galmetec.ServerEngine.Client
{
    /// <summary>
    /// Outcome of a login: the ServiceManager passes it to its LoginCallback listeners.
    /// </summary>
    public enum ResultCodes
    {
        LoginSuccess,
        WrongLogin,
        ConnectionError,
        SessionError
    }
}
