/*
 * Two header kinds: Player and Matchmaking.
 */
namespace _GUI._Daikon.Menu
{
    public enum UIHeaderType
    {
        Player,
        Matchmaking
    }
}
