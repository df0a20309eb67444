/*
 * Shop panel that adds nothing to the base panel.
 */
using UnityEngine;

namespace Assets._GUI._Daikon.Menu.Shop.Panel
{
    public class PanelReedem : Assets._GUI._Daikon.Menu.Shop.Panel.Panel
    {
        public PanelReedem()
            : base()
        {
        }
    }
}
