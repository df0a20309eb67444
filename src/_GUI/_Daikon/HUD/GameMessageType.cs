/*
 * Kinds of game event message; HUDGameMessage picks its wording from these.
 */
namespace _GUI._Daikon.HUD
{
    public enum GameMessageType
    {
        INTEL_STOLEN,
        CONQUEST_CAPTURED,
        CONQUEST_UNLOCKED
    }
}
