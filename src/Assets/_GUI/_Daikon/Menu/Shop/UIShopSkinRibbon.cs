/*
 * A skin ribbon that the menu pools by its visibility. Init sets the tier sprite, the number and
 * the callback, and clears the active marker. Select and Deselect toggle that marker. A click
 * fires the callback with the ribbon's item only while the marker is hidden.
 */
using UnityEngine;

namespace Assets._GUI._Daikon.Menu.Shop
{
	public class UIShopSkinRibbon : MonoBehaviour
	{
		public dfSprite Ribbon;
		public dfSprite ActiveRibbon;
		public UIShopSkinsRibbonItem RibbonItem { get; private set; }

		private ShopRibbonClicked delegateClicked;

		public dfControl Control { get { return GetComponent<dfControl>(); } }

		public dfLabel Number;

		public void Init(string ribbonTierTexture, UIShopSkinsRibbonItem shopsSkinsRibbonItem, ShopRibbonClicked delegateRibbonClicked, int number)
		{
			if (ribbonTierTexture != string.Empty)
			{
				Ribbon.SpriteName = ribbonTierTexture;
			}

			delegateClicked = delegateRibbonClicked;
			ActiveRibbon.IsVisible = false;
			RibbonItem = shopsSkinsRibbonItem;

			if (Number != null)
				Number.Text = number.ToString();
		}

		public void Click(dfControl control, dfMouseEventArgs mouseEvent)
		{
			if (!ActiveRibbon.IsVisible)
			{
				delegateClicked(RibbonItem);
			}
		}

		public void Select()
		{
			ActiveRibbon.IsVisible = true;
		}
		public void Deselect()
		{
			ActiveRibbon.IsVisible = false;
		}

		/// <summary>
		/// Lets code trigger the same click path as the mouse, with no event arguments.
		/// </summary>
		public void Click()
		{
			Click(null, null);
		}
	}
}
