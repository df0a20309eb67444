/*
 * Connection quality levels in order from Excellent (0) to Disconnected (4).
 */
namespace Assets._Network.Codes
{
    public enum ConnectionQuality
    {
        Excellent,
        Good,
        Weak,
        Interrupted,
        Disconnected
    }
}
