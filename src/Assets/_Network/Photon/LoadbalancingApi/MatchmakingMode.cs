/*
 * Byte-backed matchmaking modes with explicit values from 0 to 2, so FillRoom is the default.
 */
namespace Assets._Network.Photon.LoadbalancingApi
{
    public enum MatchmakingMode : byte
    {
        FillRoom = 0,

        SerialMatching = 1,

        RandomMatching = 2
    }
}
