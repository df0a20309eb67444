/*
 * Buffer condition states: Good is 0, Extrapolate is 1 and NoBuffer is 2.
 */
namespace Assets._Network.Tools
{
    public enum BufferState
    {
        Good,
        Extrapolate,
        NoBuffer
    }
}
