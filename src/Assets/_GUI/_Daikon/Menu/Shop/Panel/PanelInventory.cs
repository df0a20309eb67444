/*
 * Shop panel that adds nothing to the base panel.
 */
using UnityEngine;

namespace Assets._GUI._Daikon.Menu.Shop.Panel
{
    public class PanelInventory : Assets._GUI._Daikon.Menu.Shop.Panel.Panel
    {
        public PanelInventory()
            : base()
        {
        }
    }
}
