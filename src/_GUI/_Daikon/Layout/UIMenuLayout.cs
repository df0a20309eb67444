/*
 * Maps menu types to menu instances for a menu layout. The most recently constructed layout is
 * exposed through a static instance field, which is cleared on destroy only if it still points to
 * this layout.
 */
using UnityEngine;
using _GUI._Daikon.Core;

namespace _GUI._Daikon.Layout
{
    [System.Serializable]
    public class UIMenuItem
    {
        public UIMenuType Type;
        public UIMenu Menu;
    }

    public class UIMenuLayout : UILayout
    {
        public static UIMenuLayout instance;

	    public UIMenu MenuContainer;

        public UIMenuItem[] menuItems;
        public System.Collections.Generic.List<dfFont> MenuFonts;

        /// <summary>
        /// Set in the constructor, so the static field points to this object as soon as it is
        /// created, before Awake runs.
        /// </summary>
        public UIMenuLayout()
        {
            instance = this;
        }

        /// <summary>
        /// A linear search that returns the first entry with a matching type, or null if there is
        /// none. Any later entry with the same type is never returned.
        /// </summary>
        public UIMenuItem GetUIMenuItem(UIMenuType type)
        {
            int count = menuItems.Length;
            for (int itemIndex = 0; itemIndex < count; itemIndex++)
            {
                UIMenuItem item = menuItems[itemIndex];

                if (item.Type == type)
                {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// Matches by reference and returns the first entry holding this menu, or null if none
        /// does.
        /// </summary>
        public UIMenuItem GetUIMenuItem(UIMenu menu)
        {
            foreach (UIMenuItem item in menuItems)
            {
                if (item.Menu == menu)
                {
                    return item;
                }
            }

            return null;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (instance == this)
                instance = null;
        }

    }
}
