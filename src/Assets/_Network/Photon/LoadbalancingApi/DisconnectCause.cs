/*
 * Disconnect reasons, where None is 0 and so the default. The others cover server, timeout,
 * exception, authentication, capacity, region and state errors.
 */
namespace Assets._Network.Photon.LoadbalancingApi
{
    public enum DisconnectCause
    {
        None,
        DisconnectByServerUserLimit,
        ExceptionOnConnect,
        DisconnectByServer,
        TimeoutDisconnect,
        Exception,
        InvalidAuthentication,
        MaxCcuReached,
        InvalidRegion,
        OperationNotAllowedInCurrentState,
    }
}
