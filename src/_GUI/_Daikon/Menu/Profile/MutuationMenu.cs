/*
 * Declares a menu page that adds nothing to UICharacterMenuPage's behaviour.
 */
using UnityEngine;
namespace _GUI._Daikon.Menu.Profile
{

    public class MutuationMenu : UICharacterMenuPage {

    }
}
