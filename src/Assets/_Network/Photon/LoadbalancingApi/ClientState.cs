/*
 * States of a client connection, listed from Uninitialized through the master server, the lobby,
 * joining and leaving the game server, to Disconnected. The values run from 0 to 17 in the order
 * they are declared.
 */
namespace Assets._Network.Photon.LoadbalancingApi
{
    public enum ClientState
    {
        Uninitialized,
        PeerCreated,
        ConnectingToMasterserver,
        ConnectedToMaster,
        Queued,
        Authenticated,
        JoinedLobby,
        DisconnectingFromMasterserver,
        ConnectingToGameserver,
        ConnectedToGameserver,
        Joining,
        Joined,
        Leaving,
        Left,
        DisconnectingFromGameserver,
        QueuedComingFromGameserver,
        Disconnecting,
        Disconnected
    }
}
