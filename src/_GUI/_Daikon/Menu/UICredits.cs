/*
 * Credits menu that adds nothing to its UIMenu base.
 */
using UnityEngine;
using _GUI._Daikon.Core;

namespace _GUI._Daikon.Menu
{
    public class UICredits : UIMenu
    {

    }
}
