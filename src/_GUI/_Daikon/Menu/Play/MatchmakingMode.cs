/*
 * Two matchmaking modes: PVP and COOP.
 */
namespace _GUI._Daikon.Menu.Play
{
    public enum MatchmakingMode
    {
        PVP,
        COOP
    }
}
