using _GUI._Daikon.Menu.Profile;

namespace Assets._OutGame
{
    /// <summary>
    /// Character page for making weapons, opened from the equipment page's craft ribbon and hidden
    /// with it.
    /// </summary>
    public class CraftingMenu : UICharacterMenuPage
    {
    }
}
