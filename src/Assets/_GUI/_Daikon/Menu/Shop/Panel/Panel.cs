/*
 * Declares the shop Panel as a UIPanel with no additions.
 */
using Assets._GUI._Daikon.Utilities;
using _GUI._Daikon.Core;

namespace Assets._GUI._Daikon.Menu.Shop.Panel
{
    public class Panel : UIPanel
    {
    }
}
