/*
 * Names the nine switches that DebugManager.options turns on or off.
 */
namespace Assets._Debug
{
    public enum DebugOption
    {
        attack,
        avoid,
        bots,
        hiqlobby,
        minimap,
        network,
        pathlog,
        score,
        testroom
    }
}
