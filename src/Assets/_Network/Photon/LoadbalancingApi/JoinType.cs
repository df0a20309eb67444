/*
 * Ways to enter a room: create it, join a specific one, or join a random one.
 */
namespace Assets._Network.Photon.LoadbalancingApi
{
    public enum JoinType
    {
        CreateRoom,
        JoinRoom,
        JoinRandomRoom
    }
}
