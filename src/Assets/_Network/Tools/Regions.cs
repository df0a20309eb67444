/*
 * Server regions with explicit values, EU being 0 and US being 1.
 */
namespace Assets._Network.Tools
{
    public enum Regions
    {
        EU = 0,
        US = 1
    }
}
