/*
 * Two-value flag that separates the local side from the network side, where Local is 0 and so the
 * default.
 */
namespace Assets._Manager
{
    enum NetSide
    {
        Local,
        Network
    }
}
