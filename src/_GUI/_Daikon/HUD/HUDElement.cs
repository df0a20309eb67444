using _GUI._Daikon.Core;

namespace _GUI._Daikon.HUD
{
    /// <summary>
    /// Base of the in-game HUD parts.
    /// </summary>
    public class HUDElement : UIElement
    {
    }
}
