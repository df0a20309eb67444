/*
 * Declares a play menu that adds no members to UIMenu.
 */
using _GUI._Daikon.Core;

namespace _GUI._Daikon.Menu.Play
{
    public class UITutorials : UIMenu
    {
    }
}
